/*
 * Drives a robot's main power relay through a ThermotorLink module and keeps it in line with the
 * emergency and operator-safety inputs. TryConnect builds the link on the given transport and
 * reads the module's description and version to form the Id. PowerOn and PowerOff record the
 * wanted state, switch the relay and wait for it to settle; both use the link directly, so they
 * need a successful TryConnect first. PollStatus is meant to be called repeatedly: at most every
 * half second it queries the module, cuts power on a safety trip, restores it once clear, and
 * mirrors the speed-limited flag onto the platform.
 */
using System;
using System.Globalization;
using System.Threading;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.NorvoFen;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;


namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
	public class OrbitorPowerControl : IPowerControl, IDisposable
	{
	    #region Private Constants

	    private const int RelayActuateTime    = 40; // 40ms.
	    private const int LivemanUpdateTime   = 500; // 0.5 second.

	    #endregion

	    #region Private Fields

	    private OrbitorMotionPlatform    platform;
	    private ThermotorLink            moverLink;
	    private bool                     isConnected;
	    private string                   id;
	    /// <summary>
	    /// What the caller last asked for through PowerOn or PowerOff; PollStatus uses it to decide
	    /// whether to re-energise the relay after a trip clears.
	    /// </summary>
	    private bool                     desiredRelayState;
	    /// <summary>
	    /// The relay state as last written or as reported by the module's Status call.
	    /// </summary>
	    private bool                     currentRelayState;
	    /// <summary>
	    /// Set at construction, so the first module query happens only after half a second has
	    /// passed.
	    /// </summary>
	    private DateTime                 lastLivemanPoll = DateTime.Now;

	    #endregion

	    #region Interface Properties

	    /// <summary>
	    ///     Returns true if the power control device is connected, false otherwise.
	    /// </summary>
	    public bool IsConnected
	    {
	        get
            {
                return this.isConnected;
            }
	        private set
            {
                this.isConnected = value;
            }
	    }

	    /// <summary>
	    ///     Returns the Id of the device.
	    /// </summary>
	    public string Id
	    {
	        get
            {
                return this.id;
            }
	        private set
            {
                this.id = value;
            }
	    }

	    #endregion

	    #region Interface Methods

	    /// <summary>
	    /// Powers on the entire robot.
	    /// </summary>
	    public void PowerOn()
	    {
	        this.desiredRelayState = true;

	        this.moverLink.SetPowerRelay(true);
	        this.currentRelayState = true;

	        // Blocks for 40 ms so the relay has switched before the caller goes on.
	        Thread.Sleep(RelayActuateTime);
	    }

	    /// <summary>
	    /// Powers off the entire robot.
	    /// </summary>
	    public void PowerOff()
	    {
	        this.desiredRelayState = false;

	        this.moverLink.SetPowerRelay(false);
	        this.currentRelayState = false;

	        Thread.Sleep(RelayActuateTime);
	    }

	    #endregion
        public bool TryConnect(MotionPlatform thePlatform, ITransportLayer transport)
        {
        	this.platform    = thePlatform as OrbitorMotionPlatform;
        	this.IsConnected = false;
        	// Cleared so that a failed connect leaves an empty Id and IsConnected false.
        	this.id          = string.Empty;

        	// Create our Power Control device.
        	this.moverLink = new ThermotorLink(transport);
        	this.moverLink.Address = ThermotorLink.DefaultModuleAddress;

        	try
        	{
        		// Fetch the Version.
        		ushort major, minor;
        		string beta;
        		this.moverLink.Version(out major, out minor, out beta);

        		// Our Id is the description plus the version number.
        		string description;
        		this.moverLink.Id(out description);
        		// For example, major 3, minor 1 and beta "a" give the description followed by "
        		// 3.1.a".
        		this.Id = string.Format(
        			CultureInfo.InvariantCulture,
        			"{0} {1}.{2}.{3}",
        			description,
        			major,
        			minor,
        			beta);

        		this.IsConnected = true;
        	}
        	catch (TransportLayerException ex)
        	{
        		// A timeout means no module answered, so it is not logged; any other transport
        		// error is. In both cases the link is dropped and false is returned. Exceptions of
        		// other types are not caught here.
        		if (!(ex.InnerException is TimeoutException))
        		{
        			this.platform.Log(String.Format(
        				CultureInfo.InvariantCulture,
        				"Unexpected problem connecting to power control module: {0}",
        				ex.Message));
        		}

                this.moverLink = null;
            }

            return this.IsConnected;
        }

        public void Disconnect()
        {
            if (this.moverLink != null)
            {
                try
                {
                    // Any failure while powering off is swallowed so the link and platform are
                    // still released.
                    this.PowerOff();
                }
                catch
                {
                }

                this.moverLink = null;
            }

            this.platform    = null;
            this.isConnected = false;
        }

        public void PollStatus(bool isFinished)
        {
            DateTime now = DateTime.Now;

            // Calls arriving less than 500 ms after the last query do nothing.
            if (now - this.lastLivemanPoll > TimeSpan.FromMilliseconds(LivemanUpdateTime))
            {
                bool emergencyClear        = false;
                bool operatorSafetyClear   = false;
                // Starts true, and is forced back to true on a failed query, so an unreadable
                // module leaves the platform in speed-limited mode.
                bool speedLimitedMode      = true;
                float motorVoltage;

                try
                {
                    // Status writes the relay state straight into currentRelayState, overwriting
                    // what PowerOn or PowerOff recorded.
                    this.moverLink.Status(
                        out emergencyClear,
                        out operatorSafetyClear,
                        out speedLimitedMode,
                        out this.currentRelayState,
                        out motorVoltage);

                    // If an emergency or safety is detected we must power off the device.
                    if ((!emergencyClear || !operatorSafetyClear) && this.currentRelayState)
                    {
                        this.moverLink.SetPowerRelay(false);
                        this.currentRelayState = false;
                    }

                    // Reapply power on if there were no emergency conditions and we are supposed to be powered up.
                    if (emergencyClear && operatorSafetyClear && !this.currentRelayState && this.desiredRelayState)
                    {
                        this.moverLink.SetPowerRelay(true);
                        this.currentRelayState = true;
                    }
                }
                catch (Exception ex)
                {
                    this.platform.Log(String.Format(
                    	CultureInfo.InvariantCulture,
                        "ThermotorLink status poll failed: {0}",
                        ex.Message));

                    speedLimitedMode = true;
                }

                // The platform is updated and a line logged only when the mode actually changes.
                bool speedLimitedModeChanged = (this.platform.OperatorSafetyModeInEffect != speedLimitedMode);
                if (speedLimitedModeChanged)
                {
                    this.platform.OperatorSafetyModeInEffect = speedLimitedMode;

                    if (speedLimitedMode)
                    {
                        this.platform.Log("Speed limited mode ON");
                    }
                    else
                    {
                        this.platform.Log("Speed limited mode OFF");
                    }
                }

                // Stamped even after a failed query, so a failing module is retried at the same
                // half-second rate.
                this.lastLivemanPoll = now;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            // Unlike Disconnect, this only drops the link and does not power the relay off.
            if (this.moverLink != null)
            {
                this.moverLink = null;
            }
        }
	}
}
