using System;
using System.Runtime.InteropServices;

namespace Brimerel.Automation.Motion.Apps.Support_AG
{
    /// <summary>
    /// The integer values are fixed explicitly, so each name keeps its number even if the members
    /// are reordered or new ones are inserted. Callers that pass or store the number rely on that
    /// mapping, so an existing value should never be renumbered. NoOption is 0, which is the
    /// default of the enum type. A field or return value that is never assigned therefore reads as
    /// NoOption rather than as a real choice. The two "DirectMoveToSafe" values both move the
    /// object to safe first. They differ only in what follows: the first starts the operation again
    /// in the next loop, like RetryFromStart, while the second continues with the recovery plan,
    /// like Recover. When a new option is added, decide which of these two paths it follows and
    /// give it a fresh number.
    /// </summary>
    public enum RecoveryAction
    {
        /// <summary>
        /// No Option Available
        /// </summary>
        NoOption = 0,
        /// <summary>
        /// Abort the operation
        /// </summary>
        Abort = 1,
        /// <summary>
        /// Skip the operation
        /// </summary>
        SkipOperation = 2,
        /// <summary>
        /// Direct move the object to safe then retry the operation in the next loop
        /// </summary>
        DirectMoveToSafeThenRetryFromStart = 3,
        /// <summary>
        /// Direct move the object to safe then recover
        /// </summary>
        DirectMoveToSafeThenRecover = 4,
        /// <summary>
        /// Retry the operation in the next loop
        /// </summary>
        RetryFromStart = 5,
        /// <summary>
        /// Continue with the recovery plan
        /// </summary>
        Recover = 6
    }

    /// <summary>
    /// This is the callback contract for log listeners handed to AddLogListener and
    /// RemoveLogListener on the mover. It is declared IUnknown-only, so calls go through the vtable
    /// and not through IDispatch. A listener must implement the interface directly, and late-bound
    /// script clients cannot invoke it by name. Because the layout is vtable-based, the order and
    /// signatures of the members define the binary contract. Adding, removing or reordering methods
    /// breaks listeners built against the current layout. No Guid attribute is given here, so the
    /// interop layer derives the interface identifier from the type, and renaming the interface or
    /// its namespace changes that identifier. Changing the interface type to dual or dispatch would
    /// alter how existing sinks are called.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICOMLoggerEvents_AG
    {
        /// <summary>
        /// With an IUnknown-only interface the DispId is not used for dispatch. It only takes
        /// effect if the interface is later exposed through IDispatch, where 1 would become the
        /// member identifier. This is the only slot in the vtable. The message is marshalled as a
        /// COM string, and the same listener may receive many calls during a single operation.
        /// </summary>
        [DispId(0x00000001)]
        void Log(string message);
    }

    /*•<summary>
     * IMoverHandler interface, only contain simple Get, Put, Transfer etc operations
     *•</summary>
     */
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("CFC581A6-5A94-4E49-B45D-AB1CF355E0C7")]
    public interface IMoverHandler_AG
    {
        /// <summary>
        /// The name of the MoverModule
        /// </summary>
        string MoverName { get; set; }

        /// <summary>
        /// The mover state
        /// </summary>
        string MoverStateString { get; }

        /// <summary>
        /// Operation In Progress
        /// </summary>
        string OperationInProgress { get; }

        /// <summary>
        /// Whether has object in gripper
        /// </summary>
        bool IsObjectInGripper { get; }

        /// <summary>
        /// Master acceleration
        /// </summary>
        double MasterAcceleration { get; set; }

        /// <summary>
        /// Master velocity
        /// </summary>
        double MasterVelocity { get; set; }

        /// <summary>
        /// Prepare the mover, it will release locks
        /// </summary>
        void PrepareMover();

        /// <summary>
        /// Release the mover
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Home all, need to wait for the mover to be initialized totally
        /// </summary>
        void HomeAll();

        /// <summary>
        /// -------------
        /// ["Get (source)"]
        /// Get object from the source location
        /// [source]
        ///  Get object from this location
        /// -------------
        /// </summary>
        void Get(string source);

        /// <summary>
        /// Get object from the source location with vertical offset. 
        /// If it's under PauseChecker control, if paused after retract, it will move the object down to the source again with vertical offset
        /// -------------
        /// ["GetWithOffset (source, source_Vertical_Offset)"]
        /// Get object from the source location
        /// [source]
        ///  Get object from this location
        /// [source_Vertical_Offset]
        ///  if paused, go down with this offset
        /// -------------
        /// </summary>
        void GetWithOffset(string source, double sourceVerticalOffset);

        /// <summary>
        /// Put the previous get object to the destination location
        /// -------------
        /// ["Put(destination)"]
        /// Put object to the destination location
        /// [destination]
        ///  Put object at this location
        /// -------------
        /// </summary>
        void Put(string destination);

        /// <summary>
        /// Put the previous get object to the destination location with vertical offset
        /// If it's under PauseChecker control, if paused after retract, it will move the object down to the source again with vertical offset
        /// vertical_Offset is for adjusting the final put position
        /// -------------
        /// ["PutWithOffset (destination, destination_Vertical_Offset)"]
        /// Put object to the destination location
        /// [destination]
        ///  Put object at this location
        /// [destination_Vertical_Offset]
        ///   Adjust the final put position
        /// -------------
        /// </summary>
        void PutWithOffset(string destination, double destinationVerticalOffset);

        /// <summary>
        /// Move the TMV to its Safe location without carrying any object
        /// -------------
        /// ["SmartMoveSafe()"]
        /// Move the TMV to ParkLocation or PlantingRestLocation
        /// [Has Object]
        ///  Move to ParkLocation
        /// [NO Object]
        ///  Move to PlantingRestLocation
        /// -------------
        /// </summary>
        void SmartMoveSafe();

        /// <summary>
        ///  Move the TMV to its Safe location without carrying any object
        /// </summary>
        /// <param name="verticalOffset"></param>
        void SmartMoveSafeWithOffset(double verticalOffset);

        /// <summary>
        /// Move the TMV location to the destination direclty, object in gripper also move to the destination
        /// -------------
        /// ["SmartMoveTo(destination)"]
        /// Move the TMV to one of the object locations
        /// [destination]
        ///  destination location of the mover module, currently only supports this 11 locations
        ///  PlantingRestLocation
        ///  TempStorageSource
        ///  TempStorageTarget 
        ///  ParkLocation 
        ///  SlitterLoadingPosition 
        ///  SlitterUnloadingPosition
        ///  CompressorLoadingPosition 
        ///  CompressorUnloadingPosition
        ///  TempStorageDestageZone
        ///  TempStorageReleaseZone
        /// -------------
        /// </summary>
        void SmartMoveTo(string destination);

        /// <summary>
        /// Move the TMV location to the destination direclty, object in gripper also move to the destination with vertical offset
        /// -------------
        /// ["SmartMoveToWithOffset(destination, destinationVerticalOffset)"]
        /// Move the TMV to one of the object locations
        /// [destination]
        ///  destination location of the mover module, currently only supports this 11 locations
        ///  PlantingRestLocation
        ///  TempStorageSource
        ///  TempStorageTarget 
        ///  ParkLocation 
        ///  SlitterLoadingPosition 
        ///  SlitterUnloadingPosition
        ///  CompressorLoadingPosition 
        ///  CompressorUnloadingPosition
        ///  TempStorageDestageZone
        ///  TempStorageReleaseZone
        /// [destinationVerticalOffset]
        ///  offset for the mover arrive the destination
        /// -------------
        /// </summary>
        void SmartMoveToWithOffset(string destination, double destinationVerticalOffset);

        /// <summary>
        /// Tranfer object from source to destination
        /// -------------
        /// ["Transfer (source, destination)"]
        /// Get object from the source location and then put it to the destination location
        /// [source]
        ///  Get object from this location
        /// [destination]
        ///  Put object at this location
        /// -------------
        /// </summary>
        void Transfer(string source, string destination);

        /// <summary>
        /// Tranfer object from source to destination
        /// -------------
        /// ["TransferWithOffset (source, source_Vertical_Offset, destination, destination_Vertical_Offset)"]
        /// Get object from the source location and then put it to the destination location with vertical offset
        /// [source]
        ///  Get object from this location
        /// [source_Vertical_Offset]
        ///  For Dual Support Gripper, the offset for the source get position
        /// [destination]
        ///  Put object at this location
        /// [destination_Vertical_Offset]
        ///  Adjust the final put position
        /// -------------
        /// </summary>
        void TransferWithOffset(string source, double sourceVerticalOffset, string destination, double destinationVerticalOffset);

        /// <summary>
        /// Ramdomly inventory a stack to determine the stack count
        /// </summary>
        void Inventory(string stackSectionName);

        /// <summary>
        /// Ramdomly inventory a stack to determine the stack count with offset
        /// </summary>
        void InventoryWithOffset(string stackSectionName, double verticalOffset);

        /// <summary>
        /// Ramdomly inventory a stack to determine the stack count and use the object in gripper
        /// </summary>
        void InventoryAndGet(string stackSectionName);

        /// <summary>
        /// Ramdomly inventory a stack to determine the stack count and use the object in gripper with offset
        /// </summary>
        void InventoryAndGetWithOffset(string stackSectionName, double verticalOffset);

        /// <summary>
        /// Change the gripper settings
        /// </summary>
        void ChangeGripperSettings(double force, double openDistance, double objectDetectionWidth);

        /// <summary>
        /// Fully Open the Gripper
        /// </summary>
        void GripOpen();

        /// <summary>
        /// Fully Close the Gripper
        /// </summary>
        void GripClose();

        /// <summary>
        /// Grip to a open position
        /// </summary>
        void GripTo(double distance);

        /// <summary>
        /// Get Gripper Distance
        /// </summary>
        /// <returns></returns>
        double GetGripperDistance();

        /// <summary>
        /// Get Gripper State
        /// </summary>
        /// <returns></returns>
        string GetGripperState();

        /// <summary>
        /// Get the stack spacing
        /// </summary>
        /// <param name="stackName"></param>
        /// <returns></returns>
        double GetStackSpacing(string stackName);

        /// <summary>
        /// Set the stack spacing
        /// </summary>
        /// <param name="stackName"></param>
        /// <param name="spacing"></param>
        void SetStackSpacing(string stackName, double spacing);

        /// <summary>
        /// Get the stack count
        /// </summary>
        /// <param name="stackName"></param>
        /// <returns></returns>
        int GetStackCount(string stackName);

        /// <summary>
        /// Set the stack count
        /// </summary>
        /// <param name="stackName"></param>
        /// <param name="count"></param>
        void SetStackCount(string stackName, int count);

        /// <summary>
        /// Get the stack capacity
        /// </summary>
        /// <param name="stackName"></param>
        /// <returns></returns>
        int GetStackCapacity(string stackName);

        /// <summary>
        /// Whether the stack is full
        /// </summary>
        /// <param name="stackName"></param>
        /// <returns></returns>
        bool IsStackFull(string stackName);

        /// <summary>
        /// Whether the stack is empty
        /// </summary>
        /// <param name="stackName"></param>
        /// <returns></returns>
        bool IsStackEmpty(string stackName);

        /// <summary>
        /// Add an event sink to listen to the log event
        /// </summary>
        /// <param name="eventSink"></param>
        void AddLogListener(ICOMLoggerEvents_AG eventSink);

        /// <summary>
        /// Remove the event sink
        /// </summary>
        /// <param name="eventSink"></param>
        void RemoveLogListener(ICOMLoggerEvents_AG eventSink);

    }
}
