using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Brimerel.Automation.Motion.Framework.Locations;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
	/// <summary>
	/// This is a specific handler for a very specific type of section to handle 
	/// "stacks" of exactly n locations spaced by x distance.  Where 
	/// within the section there are two items named "top" and "nest[1]" that 
	/// are user taught. The rest (nest[2] - nest[n]) are to be extrapolated.
	/// </summary>
	class StackHandler : SectionHandler, IStackConfiguration
	{
		#region constructors

		/// <summary>
		/// The section name passed here prefixes every state key and nest name built below, so it
		/// must stay constant for the handler's lifetime. RenameState is the only path that moves
		/// state to a new prefix.
		/// </summary>
		public StackHandler(IDatabase database, string sectionName)
			: base(database, sectionName)
		{
		}

		#endregion

		#region constants

		/// <summary>
		/// default spacing between nests if not defined.  This is needed in the
		/// case where some time in the past the spacing has become undefined.
		/// </summary>
		const double DefaultSpacing = 12.0;

		#endregion

		#region private properties to aid construction of strings

		/// <summary>
		/// Name of the item in the state table that holds the spacing value.
		/// </summary>
		string SpacingID
		{
			get { return SectionName + ":spacing"; }
		}

		/// <summary>
		/// Name of the item in the state table that holds the actual capacity.
		/// </summary>
		string CapacityID
		{
			get { return SectionName + ":capacity"; }
		}

		/// <summary>
		/// Name of the item in the state table that holds the current
		/// count of items.
		/// </summary>
		string CountID
		{
			get { return SectionName + ":n"; }
		}

		/// <summary>
		/// Construct a nest name for the location items.
		/// This string becomes a location in the section in the data base.
		/// </summary>
		string NestName(int n)
		{
			return String.Format(CultureInfo.InvariantCulture, "{0}:nest[{1}]", SectionName, n);
		}

		/// <summary>
		/// The name of the top as far as a user is concerned.
		/// </summary>
		private string TopName
		{
			get { return SectionName + ":top"; }
		}
		#endregion

		#region private helpers

		/// <summary>
		/// Compares the full Name of each item.
		/// </summary>
		private static bool ItemExists(IEnumerable<Item> items, string name)
		{
			foreach (Item i in items)
				if (i.Name == name)
					return true;
			return false;
		}

		/// <summary>
		/// Update the capacity of the stack and reset the current count to 
		/// zero if the former conflicts with the latter.
		/// </summary>
		void UpdateCapacity(int capacity)
		{
			// get current state
			int instanceCapacity = -1;
			int count = -1;
			StateElement capacityElement = Database.GetStateElement(CapacityID);
			if (capacityElement != null)
			{
				instanceCapacity = (int)capacityElement.Value;
			}
			StateElement countElement = Database.GetStateElement(CountID);
			if (countElement != null)
			{
				count = (int)countElement.Value;
			}

			// impose new state ...
			if (instanceCapacity != capacity)
			{
				Database.SetStateElement(CapacityID, capacity);
			}
			// The count is clamped so it never exceeds a reduced capacity. A missing count (-1) is
			// brought back to zero.
			if (count > capacity)
			{
				Database.SetStateElement(CountID, capacity);
			}
			else if (count < 0)
			{
				Database.SetStateElement(CountID, 0);
			}
			Database.FlushState();
		}

		#endregion

		#region SectionHandler overrides

		/// <summary>
		/// This is needed by the NameGenerator class.
		/// </summary>
		public override string Name
		{
			get
			{
				return "Stack";
			}
		}

		/// <summary>
		/// Override create state method to imbue a stack item with state.
		/// </summary>
		public override void CreateState()
		{
			base.CreateState();
			Database.SetStateElement(CountID, 0);
			Database.SetStateElement(SpacingID, DefaultSpacing);
			Database.SetStateElement(CapacityID, 1);
			Database.FlushState();
		}

		/// <summary>
		/// Override delete state method to remove imbued state.
		/// </summary>
		public override void DeleteState()
		{
			base.DeleteState();
			Database.SetStateElement(CountID, null);
			Database.SetStateElement(SpacingID, null);
			Database.SetStateElement(CapacityID, null);
			Database.FlushState();
		}

		/// <summary>
		/// Override rename state method to preserve imbued state.
		/// </summary>
		public override void RenameState(string newSectionName)
		{
			// State is read before DeleteState because it is keyed by the old section name and
			// would be gone afterwards.
			StateElement countElement = Database.GetStateElement(CountID);
			StateElement spacingElement = Database.GetStateElement(SpacingID);
			StateElement capacityElement = Database.GetStateElement(CapacityID);
			DeleteState();
			base.RenameState(newSectionName);
			// State is copied only when all three elements exist. Otherwise defaults are recreated
			// under the new name, and any partial values are dropped.
			if (countElement != null && spacingElement != null && capacityElement != null)
			{
				Database.SetStateElement(CountID, countElement.Value);
				Database.SetStateElement(SpacingID, spacingElement.Value);
				Database.SetStateElement(CapacityID, capacityElement.Value);
			}
			else
			{
				CreateState();
			}
			Database.FlushState();
		}

		/// <summary>
		/// Override complete method to effect a state change for the item's 
		/// state and the state of the item.
		/// </summary>
		public override void Complete(string operationName, string locationName)
		{
			StateElement countElement = Database.GetStateElement(CountID);
			if (countElement != null)
			{
				// The count is not bounded here. A Get on an empty stack drives it negative unless
				// ComputeActualDestination first rejects the move.
				int count = (int)countElement.Value;
				// decrement count for gets
				if (operationName == "Get")
				{
					--count;
					Database.SetStateElement(CountID, count);
					Database.FlushState();
				}
					// Increment count for puts
				else if (operationName == "Put")
				{
					++count;
					Database.SetStateElement(CountID, count);
					Database.FlushState();
				}
			}
		}

		/// <summary>
		/// Compute the actual destination if a 'logical' one was 
		/// supplied for a stack.
		/// </summary>
		public override string ComputeActualDestination(string destination)
		{
			// Make sure destination is sane
			if (String.IsNullOrEmpty(destination))
			{
				throw new ArgumentNullException("destination");
			}

			Debug.Assert(DBConfiguration.SectionName(destination) == SectionName);

			// split into parts to determine the index
			string itemName = DBConfiguration.ItemName(destination);
			string destinationCandidate = destination;

			// handle logical items both put and get
			if (itemName == "destination" || itemName == "source")
			{
				StateElement countElement = Database.GetStateElement(CountID);
				StateElement capacityElement = Database.GetStateElement(CapacityID);
				if (countElement != null && countElement.Value is int &&
					capacityElement != null && capacityElement.Value is int)
				{
					int count = (int)countElement.Value;
					int capacity = (int)capacityElement.Value;

					if (itemName == "destination")
					{
						if (count < capacity)
						{
							// The count is the number of filled nests, numbered from 1, so a put
							// goes to the next empty one. With a count of 2, the put goes to
							// nest[3].
							destinationCandidate = NestName(count + 1);
						}
						else
						{
							throw new CommandException(String.Format(CultureInfo.InvariantCulture, Resources.stackIsFull, SectionName));
						}
					}
					else if (itemName == "source")
					{
						if (count > 0)
						{
							// A get takes from the highest filled nest, which is nest[count].
							destinationCandidate = NestName(count);
						}
						else
						{
							throw new CommandException(String.Format(CultureInfo.InvariantCulture, Resources.stackIsEmpty, SectionName));
						}
					}
				}
			}
			return destinationCandidate;
		}

		/// <summary>
		/// Implement extrapolation based on the spacing and the two defined 
		/// locations (top, nest[1]).
		/// </summary>
		public override Collection<Item> Extrapolate(IEnumerable<Item> items)
		{
			// Build a collection to add auto-generated items to
			Collection<Item> autoItems = new Collection<Item>();

			// the two user taught items: top and nest[1]
			LocationItem top = null;
			LocationItem nest1 = null;

			// capacity derived from the taught locations and the spacing
			int capacity = 0;

			// obtain spacing
			double spacing = 0.0;
			StateElement spacingElement = Database.GetStateElement(SpacingID);
			if (spacingElement != null)
			{
				spacing = (double)spacingElement.Value;
			}

			// early exit if no spacing
			if (spacing <= 0.0)
			{
				// Zero or missing spacing cannot place nests, so the stack is reduced to the
				// single taught nest. The count is clamped to fit within that capacity.
				UpdateCapacity(1);
				return autoItems;
			}

			// find user taught items
			nest1 = Database.GetItem(NestName(1), ItemType.Location) as LocationItem;
			top = Database.GetItem(TopName, ItemType.Location) as LocationItem;

			// early exit if teaching has failed
			if (top == null || !top.Location.Valid ||
				nest1 == null || !nest1.Location.Valid)
			{
				// Capacity is left unchanged when teaching is incomplete, so an earlier value
				// survives until both points are valid.
				return autoItems;
			}

			if (top.Location is CartesianLocation && nest1.Location is CartesianLocation)
			{
				CartesianLocation cTop = top.Location as CartesianLocation;
				CartesianLocation cnest1 = nest1.Location as CartesianLocation;

				double distance = (cTop.Position.Position - cnest1.Position.Position).Length;

				// Capacity counts nest[1] plus every whole spacing that fits before top. With a
				// distance of 50 and a spacing of 12, floor(50/12)+1 gives 5, so nest[1]..nest[5].
				capacity = (int)Math.Floor(distance / spacing) + 1;

				string nestName = "nest[" + capacity.ToString(CultureInfo.InvariantCulture) + "]";

				// only autogenerate if there was not an item passed in with the new name
				if (!ItemExists(items, nestName))
				{
					// The fraction of the way from nest[1] to top where the last nest sits. With
					// the numbers above, (5-1)*12/50 gives 0.96, so the generated nest lands just
					// short of top.
					double t = ((capacity - 1) * spacing) / distance;

					// t is at most 1 because floor keeps (capacity-1)*spacing within distance. If
					// top and nest[1] coincide, distance is zero and t is not a finite value in
					// (0,1].
					Debug.Assert(t > 0.0 && t <= 1.0);

					// Copying nest1 first keeps its other settings, and only the pose and extra
					// axis are interpolated. Orientation uses Slerp so the rotation is blended
					// along the arc rather than per component.
					LocationItem newItem = new LocationItem(new CartesianLocation(cnest1)
					{ Position = { Position = Vector3.Lerp(cnest1.Position.Position, cTop.Position.Position, t), Orientation = Quaternion.Slerp(cnest1.Position.Orientation, cTop.Position.Orientation, t) },
						ExtraAxis = cnest1.ExtraAxis + (cTop.ExtraAxis - cnest1.ExtraAxis) * t });
					newItem.AutoGenerated = true;
					newItem.Name = nestName;
					newItem.SectionName = SectionName;
					autoItems.Add(newItem);
				}
			}
			else if (top.Location is JointLocation && nest1.Location is JointLocation)
			{
				JointLocation jTop = top.Location as JointLocation;
				JointLocation jNest1 = nest1.Location as JointLocation;

				// calculate the maximum distance traveled by any axis
				double distance = 0.0;
				// For joint locations the largest single-axis travel is used as the distance, so
				// spacing is measured in that axis's units and not as a Cartesian length.
				for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
				{
					double axisDistance = Math.Abs(jTop[i] - jNest1[i]);
					if (axisDistance > distance)
					{
						distance = axisDistance;
					}
				}

				capacity = (int)Math.Floor(distance / spacing) + 1;

				string nestName = "nest[" + capacity.ToString(CultureInfo.InvariantCulture) + "]";

				// only autogenerate if there was not an item passed in with the new name
				if (!ItemExists(items, nestName))
				{
					double t = ((capacity - 1) * spacing) / distance;

					Debug.Assert(t > 0.0 && t <= 1.0);

					JointLocation jAuto = new JointLocation(jNest1);

					for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
					{
						// Every axis moves by the same fraction t, so the axis with the largest
						// travel advances exactly (capacity-1)*spacing.
						jAuto[i] = jNest1[i] + t * (jTop[i] - jNest1[i]);
					}

					LocationItem newItem = new LocationItem(jAuto);
					newItem.AutoGenerated = true;
					newItem.Name = nestName;
					newItem.SectionName = SectionName;
					autoItems.Add(newItem);
				}
			}

			// only update count if we actually spawned a new child
			if (autoItems.Count != 0 && capacity > 0)
			{
				UpdateCapacity(capacity);
			}

			return autoItems;
		}

		#endregion

		#region IStackConfiguration members

		/// <summary>
		/// Set the spacing property.
		/// </summary>
		/// <param name="mm">spacing between nests in millimeters.</param>
		public void SetSpacing(double mm)
		{
			if (mm <= 0.0)
			{
				throw new ArgumentOutOfRangeException("mm");
			}

			// -1 never equals a valid spacing, so a missing or non-double value always triggers a
			// write.
			double oldSpacing = -1;
			StateElement spacingElement = Database.GetStateElement(SpacingID);
			if (spacingElement != null && spacingElement.Value is double)
			{
				oldSpacing = (double)spacingElement.Value;
			}
			if (mm != oldSpacing)
			{
				Database.SetStateElement(SpacingID, mm);
				Database.FlushState();
				// The new spacing changes the capacity and the generated nest, so the section is
				// re-interpolated only after the state is flushed.
				Database.Interpolate(SectionName);
			}
		}

		/// <summary>
		/// Return the spacing between nests.
		/// </summary>
		public double GetSpacing()
		{
			StateElement spacingElement = Database.GetStateElement(SpacingID);
			if (spacingElement == null || !(spacingElement.Value is double))
			{
				return 0.0;
			}
			return (double)spacingElement.Value;
		}

		/// <summary>
		/// IStackConfiguration property :
		/// Set the amount of planks that are in the stack.
		/// </summary>
		/// <param name="n">amount of planks in the stack.</param>
		public void SetCount(int n)
		{
			int oldCount = -1;
			int capacity = -1;
			StateElement countElement = Database.GetStateElement(CountID);
			if (countElement != null && countElement.Value is int)
			{
				oldCount = (int)countElement.Value;
			}
			StateElement capacityElement = Database.GetStateElement(CapacityID);
			if (capacityElement != null && capacityElement.Value is int)
			{
				capacity = (int)capacityElement.Value;
			}
			// A missing capacity reads as -1, which rejects every n, including 0.
			if (n < 0 || n > capacity)
			{
				throw new ArgumentOutOfRangeException("n");
			}
			if (n != oldCount)
			{
				Database.SetStateElement(CountID, n);
				Database.FlushState();
			}
		}

		/// <summary>
		/// IStackConfiguration property :
		/// Get the amount of planks that are in the stack.
		/// </summary>
		public int GetCount()
		{
			StateElement countElement = Database.GetStateElement(CountID);
			if (countElement == null || !(countElement.Value is int))
			{
				return 0;
			}
			return (int)countElement.Value;
		}

		/// <summary>
		/// IStackConfiguration property :
		/// Get the amount of planks the stack can hold.
		/// </summary>
		public int GetCapacity()
		{
			StateElement capacityElement = Database.GetStateElement(CapacityID);
			if (capacityElement == null || !(capacityElement.Value is int))
			{
				return 0;
			}
			return (int)capacityElement.Value;
		}
		#endregion
	}
}
