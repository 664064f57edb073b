using System;
using System.Text.RegularExpressions ;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using ZMUtilities;
using ZMInterface;

namespace CyreZo
{
	/// <summary>
	/// This is a wrapper class for Muroc SDK 
	/// </summary>
	public class MurocPlugin : DevicePlugin, IConnection, IWirelessNetworkState, INetworkState,
													INetworkSelection, IAutoscanNetworks, IProfiles, IRadio, IRadio2,IConnectionExtension, IHibernationStandBy
	{
		/// <summary>
		/// Fixed driver-side profile name: Connect writes the built profile under it with
		/// SetProfile and then selects it with SetAssociatedAP, so both calls must use this same
		/// constant, and every driver-path Connect overwrites the one stored profile rather than
		/// adding another.
		/// </summary>
		private const string STR_INTEL_WLAN_PROFNAME	=	"ZMWLANProf";

		/// <summary>
		/// Backing field of IsCallFromHibernate. The host sets it through the property; the worker
		/// reads it only when quality has dropped to out-of-range or 0 while isCurrentConnected is
		/// true, and clears it there instead of raising the unavailable event and calling
		/// Disconnect for that pass.
		/// </summary>
		private bool isHibernate = false;
		/// <summary>
		/// Holds object to handle/log all the errors/bugs/traces
		/// </summary>
		private BugsHandler		bugHandler;

		/// <summary>
		/// A thread running in background all the time to monitor the radio,signal,connection status. 
		/// </summary>
		private System.Threading.Thread thrdMuroc;

		/// <summary>
		/// signals the abort for background thrdMuroc thread. 
		/// If true thrdMuroc will run in background
		/// Can be changed by calling stopThread()
		/// </summary>
		private bool			continueThread;

		/// <summary>
		/// Holds value for connection state
		/// false means device is not connected
		/// </summary>
		private bool			connected;

	
		/// <summary>
		/// Backing store of LANOperational; the property is its only reader and writer in this
		/// class, so setting it changes no driver or polling behaviour here.
		/// </summary>
		private bool			lanOperational;

		/// <summary>
		/// To manage current network managed by Calexico
		/// </summary>
		private Network			currentNetwork;

		/// <summary>
		/// To manage the state of current network
		/// </summary>
		private NetworkStateType curNetState;

		/// <summary>
		/// determines whether network selction is manual or automatic
		/// </summary>
		private NetworkSelectionMode    netSelMode;

		/// <summary>
		/// found networks in the adapter range
		/// </summary>
		private Network[]		foundNetworks;

		/// <summary>
		/// to manage closing of plugin device
		/// </summary>
		private ManualResetEvent shutdownDevice;

		/// <summary>
		/// holds the current connected profile 
		/// </summary>
		private Profile m_ConnectedProfile=null;

		/// <summary>
		/// Upper-case AP MAC recorded by Connect, and again by setCurrentNetwork, once association
		/// is confirmed. The worker compares each fresh AP MAC read against it and only logs a
		/// difference. Disconnect and SetHibernateStandByVariables reset it to the empty string.
		/// </summary>
		private string m_ConnectedMAC="";

		/// <summary>
		/// True only while Connect(Profile[]) is iterating. In that mode the single-profile Connect
		/// neither raises nor clears isCriticalActRunning and skips its Disconnect on failure, so
		/// the outer loop keeps the critical flag for the whole attempt and can move straight on to
		/// the next profile.
		/// </summary>
		private bool bMultipleProfiles=false;

		/// <summary>
		/// Holds current connection informations
		/// </summary>
		CurrentConnectionInfo curConInfo;
		
		/// <summary>
		/// Set under lock at the start of a full OpenDevice and cleared in CloseDevice's finally;
		/// while it is true a repeated OpenDevice returns true at once without touching the adapter
		/// or starting another thread.
		/// </summary>
		bool openCalled;

		/// <summary>
		/// To ensure internet connectivity while connecting
		/// </summary>
		private bool	isCurrentConnected;
		/// <summary>
		/// Together with isCurrentConnected this tracks the connection phase. Connect sets
		/// isCurrentConnecting once an AP MAC is known (Associated); the worker clears it and
		/// reports Authenticated when its internet check returns true; when both are false while a
		/// network is still current the worker sets it again and re-reports Associated. Disconnect,
		/// Connect and SetHibernateStandByVariables reset both to false.
		/// </summary>
		private bool    isCurrentConnecting ;

		#region events

		/// <summary>
		/// DeviceInitialized, ConnectionStateChanged, NetworkStateChanged and NetworkSelected
		/// handlers run synchronously on the raising thread; SignalStrengthChanged,
		/// TrafficOccurred, NetworksAutoScanned and RadioStatusChanged handlers are started with
		/// BeginInvoke, so the worker does not wait for them. Every raise passes NetworkType.WiFi
		/// as the network type.
		/// </summary>
		public override event StateChangedDelegate DeviceInitialized;
		public event StateChangedDelegate ConnectionStateChanged;
		public event SignalStrengthDelegate SignalStrengthChanged;
		public event TrafficOccurredDelegate TrafficOccurred;
		public event NetworkStateChangedDelegate NetworkStateChanged;
		public event StateChangedDelegate NetworkSelected;
		public event NetworksAutoScannedDelegate NetworksAutoScanned;
		public event RadioStatusDelegate RadioStatusChanged;
		#endregion // events

		#region constructors
		/// <summary>
		/// Plugin class constructor
		/// Initializes the Calexico config file eg BIN file and related objects
		/// </summary>
		public MurocPlugin()
			:base()
		{
			// Neither connection phase is active at construction; only Connect or the worker ever
			// sets isCurrentConnecting, and only the worker's internet check sets
			// isCurrentConnected to true.
			isCurrentConnected=isCurrentConnecting=false;
			// set the private variables
			this.connected		=	false;
			// device stays null until OpenDevice finds an adapter entry with bPROSetEnabled;
			// members that read device.Name or the adapter ClassGUID (traffic and connection
			// events, GetConnectedAPAddress, the service path of Connect) depend on that having
			// happened.
			this.device			=	null;
			pluginId			=	"MurocPlugin";

			// initialize the thread
			this.thrdMuroc		=  new Thread(this.runMurocProcesses);
			// As a background thread it does not keep the process alive if the host exits without
			// calling CloseDevice.
			thrdMuroc.IsBackground = true;
			// The worker's inner polling loop runs only while this is true; startThread and
			// stopThread flip it while holding this object's monitor, the same lock the public
			// operations use.
			this.continueThread	=	false;

			// initialize bugs handler
			bugHandler			= BugsHandler.Instance;

			// initialize network related variables
			this.currentNetwork =null;
			// Network state starts Unknown; netSelMode is only read and written through
			// ModeOfSelection, and nothing else in the class consults it.
			this.curNetState	= NetworkStateType.Unknown;
			this.netSelMode		= NetworkSelectionMode.Manual;
			this.foundNetworks	= null;
			// Unsignalled event whose Set ends the worker's outer WaitOne loop; CloseDevice sets
			// it, closes it, and then creates a new one for the next open.
			this.shutdownDevice =  new ManualResetEvent(false);
			string path;
			string sIntelPath;

			try
			{
				// If PATH is not defined, path is null and IndexOf throws; the catch below logs
				// that and construction goes on with PATH unchanged.
				path=Environment.GetEnvironmentVariable("PATH");

				// A plain case-sensitive substring search, so only an entry spelled in this exact
				// lower case counts as present; otherwise the folder from getMurocInstallationPath
				// is appended after a semicolon. Example: a PATH of A becomes A;dir, where dir is
				// the returned folder, and an empty return leaves A; with a trailing separator.
				if(path.IndexOf(@"intel\wireless\bin")==-1)
				{
					sIntelPath=path+";"+getMurocInstallationPath();
					// The combined value is written through INTEL_CALEXICO.SetEnvironmentVariable,
					// which makes it the first driver call the plugin issues.
					INTEL_CALEXICO.SetEnvironmentVariable("PATH",sIntelPath);
				}
			}
			catch(Exception eX)
			{
				bugHandler.Log(eX, "CyreZo");
				

			}


			// IPAddress starts as an empty string so the Length test in onTrafficOccurred has a
			// value to read before the first connection event sets it.
			curConInfo=new CurrentConnectionInfo ();
			curConInfo.IPAddress="";
			openCalled=false;
		}// constructor

		#endregion // constructor

		/// <summary>
		/// Returns the BinDir value from the wireless key under HKLM\SOFTWARE, converted with
		/// ToString. An exception while reading, such as denied access, is logged and yields the
		/// empty string the method started with.
		/// </summary>
		private string getMurocInstallationPath()
		{
			string value="";
			try
			{
				// OpenSubKey without a writable flag opens the key read-only and returns null when
				// the key does not exist, which selects the fixed fallback folder below.
				RegistryKey key =	Registry.LocalMachine.OpenSubKey("SOFTWARE\\INTEL\\Wireless");
				if(key!=null)
				{
					bugHandler.Log(LogInfoLevel.Debug,"Retrieving Muroc installation path...","CyreZo");
					value	=	key.GetValue("BinDir", "").ToString();
					key.Close();
				}
				else
				{
					// This fallback folder is used only when the registry key is absent. If the
					// key exists but BinDir does not, the method returns "".
					value	=	@"c:\program files\intel\wireless\bin";
				}
			}
			catch(Exception eX)
			{
				bugHandler.Log(eX,"CyreZo");

			}
			return value;
		}

		#region thread-member-functions

		/// <summary>
		/// private member function to run in thread
		/// This function will run in background indefinitely with an interval
		/// </summary>
		private void runMurocProcesses ()
		{
			// Declared outside the outer loop, so the last AP MAC read survives a stop and restart
			// of polling; GetConnectedAPAddress overwrites it on each read, and the pass clears it
			// before reading.
			string sLocalConnectedMAC="";

			// WaitOne(5000) returns true only once shutdownDevice is set, which ends the thread.
			// Otherwise it wakes every 5 s and enters the inner loop, which runs only while
			// continueThread is true; after stopThread the worker therefore idles here, checking
			// every 5 s for a restart or a shutdown.
			while( !this.shutdownDevice.WaitOne(5000, false) )
			{
				// These caches are rebuilt on every entry to the inner loop, so after polling
				// restarts any signal reading other than NoSignal and any quality other than 0
				// raises an event on its first read.
				INTEL_SIG_QUALITY newQuality;
				INTEL_SIG_QUALITY curNetworkQuality;
				int sent=0, recd=0;
				// Counts passes of the current inner loop and sets the auto-scan cadence below; it
				// restarts from 0 when polling restarts.
				int loopCounter=0;
				bool bDriverMode=false;
				Network[] networks=null;
				SignalStrengthType oldStrength=SignalStrengthType.NoSignal;
				SignalStrengthType enNewStrength=SignalStrengthType.NoSignal;
				
				newQuality=0;
				curNetworkQuality=0;

				// One pass costs the 2 s sleep at its end plus up to three 500 ms sleeps, fewer
				// when a critical action is running or no scan or current network applies.
				while(continueThread)
				{
					loopCounter ++;
				
					if(! this.continueThread)
						break;
                    // Skipped while a public operation holds isCriticalActRunning. When the
                    // driver's power mode differs from enabled, the field follows the driver and
                    // RadioStatusChanged fires, so a radio switched outside the plugin is reported
                    // within one pass.
                    if (!isCriticalActRunning)
                    {
                        bDriverMode = INTEL_CALEXICO.GetPowerMode();
                        if (bDriverMode != this.enabled)
                        {
                            this.enabled = bDriverMode;
                            onRadioStatusChanged(bDriverMode);
                        }
                    }

					// Past this point nothing touches the adapter, apart from the trace call at
					// the end of the pass, until OpenDevice has marked the plugin ready and the
					// radio is on.
					if (this.isReady && this.enabled)
					{
                        // Without a critical action, the scan check fires on pass 3 and then on
                        // every multiple of 8 (8, 16, 24 and so on), so a first auto-scan comes
                        // soon after polling starts and later ones about every eight passes. The
                        // 500 ms pause after it happens on those passes even when a network is
                        // current.
                        if (!isCriticalActRunning)
                            //Status checking for not connected condition only 
                            if ((loopCounter == 3) || ((loopCounter % 8) == 0))
                            {
                                if (this.currentNetwork == null)
                                {
                                    // clear the cache signal strength and current network state
                                    if (sent > 0 || recd > 0 || curNetworkQuality != 0)
                                    {
                                        // Cleared only while no network is current, so when a new
                                        // connection starts its first traffic, strength and
                                        // quality readings compare against empty caches and raise
                                        // events.
                                        oldStrength = enNewStrength = SignalStrengthType.NoSignal;
                                        newQuality = curNetworkQuality = 0;
                                        sent = recd = 0;
                                    }


                                    networks = null;
                                    // Listeners see a start event with a null list, then a
                                    // completed event with the fresh list, which is null when the
                                    // scan found nothing or failed.
                                    this.onNetworksAutoScanned(null, 11002, "Auto scanning of networks started.");
                                    // skipCache true selects the driver's GetAPList2 inside
                                    // getAPList, and the result also replaces foundNetworks.
                                    getAPList(ref networks, true);
                                    this.onNetworksAutoScanned(networks, 11003, "Auto scanning of networks completed.");
                                }

                                if (!this.continueThread)
                                    break;
                                Thread.Sleep(500);
                            }


                        // This work runs only once setCurrentNetwork has made a network current
                        // and curNetState is Associated or Authenticated; a current network in any
                        // other state is left alone.
                        if (this.currentNetwork != null)
                        {
                            if (NetworkStateType.Authenticated == this.curNetState ||
                                NetworkStateType.Associated == this.curNetState)
                            {
                                // Packet counts are fetched and reported only after
                                // authentication; while still Associated no traffic event is
                                // raised.
                                if (!isCriticalActRunning && this.curNetState == NetworkStateType.Authenticated)
                                {
                                    this.getNetworkTraffic(ref sent, ref recd);
                                    this.onTrafficOccurred(sent, recd);
                                }

                                if (!continueThread)
                                    break;
                                Thread.Sleep(500);
                                if (!isCriticalActRunning)
                                {
                                    sLocalConnectedMAC = "";
                                    GetConnectedAPAddress(ref sLocalConnectedMAC);
                                    // A blank AP MAC is treated as a lost association. Disconnect
                                    // then clears currentNetwork and both phase flags and raises
                                    // its events, so the branch just below only sets curNetState
                                    // to Unavailable on this pass.
                                    if (sLocalConnectedMAC.Trim() == "")
                                    {
                                        bugHandler.Log(LogInfoLevel.Debug, "Unable to found MAC Address while connecting.", "CyreZo");
                                        this.Disconnect();
                                    }
                                    else
                                    {

                                        // A different BSSID from the one Connect recorded is only
                                        // logged; m_ConnectedMAC keeps the Connect value, so the
                                        // messages repeat on each pass while the two differ.
                                        if (sLocalConnectedMAC != m_ConnectedMAC)
                                        {
                                            bugHandler.Log(LogInfoLevel.Debug, "Associated MAC Address is changed After connection.", "CyreZo");
                                            bugHandler.Log(LogInfoLevel.Debug, "Starting MAC Address " + m_ConnectedMAC, "CyreZo");
                                            bugHandler.Log(LogInfoLevel.Debug, "Current  MAC Address " + sLocalConnectedMAC, "CyreZo");
                                        }
                                        // isCurrentConnected is written under the same lock
                                        // Disconnect, Connect's callers and the hibernation reset
                                        // use, so those writers and this check are serialised.
                                        lock (this)
                                        {
                                            if (!isCurrentConnected)
                                                bugHandler.Log(LogInfoLevel.Debug, "Checking Internet connectivity.", "CyreZo");

                                            isCurrentConnected = DevicesUtil.isInternetConnected();
                                        }

                                    }

                                    // Promotion step. Once the internet check succeeds during the
                                    // connecting phase, curNetState and currentNetwork.State
                                    // become Authenticated and code 10202 is raised with the AP
                                    // MAC. Example: Connect leaves connecting true and connected
                                    // false; the first pass whose check returns true lands here
                                    // and clears connecting, and from then on neither branch fires
                                    // until the check fails, when the branch below re-reports
                                    // Associated.
                                    if (isCurrentConnected && isCurrentConnecting)
                                    {
                                        if (this.currentNetwork != null)
                                        {

                                            isCurrentConnecting = false;

                                            bugHandler.Log(LogInfoLevel.Debug, "Muroc retrieved internet connected with MAC " + sLocalConnectedMAC, "CyreZo");
                                            this.curNetState = NetworkStateType.Authenticated;


                                            this.currentNetwork.State = NetworkStateType.Authenticated;

                                            // Code 10202 is the one onConnectionStateChanged
                                            // answers by reading the adapter's DHCP data into
                                            // curConInfo.IPAddress, so the address is known when
                                            // the connection is reported.
                                            this.onConnectionStateChanged(10202,
                                                        "WLAN connect.<<" + sLocalConnectedMAC + ">>");

                                            // When the connected profile asks for Windows
                                            // authentication, WZCSVC, started on Connect's service
                                            // path, is stopped once the link is authenticated. Any
                                            // exception here, such as a null m_ConnectedProfile or
                                            // Extension or an extension of another type, is
                                            // swallowed so the pass continues.
                                            try
                                            {
                                                if ( ((ProfileExtension1) m_ConnectedProfile.Extension).IsWindowsAuthEnabled)
                                                {
                                                    bugHandler.Log(LogInfoLevel.Info, "Stopping Zero Config Service....", "CyreZo");
                                                    ZeroConfigSettings.StopService("WZCSVC");
                                                }
                                            }
                                            catch
                                            {
                                            }

                                        }
                                        else
                                            this.curNetState = NetworkStateType.Unavailable;
                                    }
                                    else if (((!isCurrentConnected) && (!isCurrentConnecting)))
                                    {
                                        // Reached when the internet check fails after
                                        // authentication, or right after the Disconnect above.
                                        // With a network still current the phase restarts as
                                        // Associated and code 10209 is raised, and later passes
                                        // retry the internet check; without one, curNetState
                                        // becomes Unavailable.
                                        if (this.currentNetwork != null)
                                        {
                                            isCurrentConnecting = true;
                                            this.curNetState = NetworkStateType.Associated;

                                            this.currentNetwork.State = NetworkStateType.Associated;

                                            this.onConnectionStateChanged(10209,
                                                                            "WLAN connect.<<" + sLocalConnectedMAC + ">>");

                                        }
                                        else
                                            this.curNetState = NetworkStateType.Unavailable;
                                    }

                                }


                                // Strength is compared with the value cached for this run of the
                                // inner loop; only a different category raises
                                // SignalStrengthChanged. Example: readings of Strong, Strong,
                                // Moderate raise events on the first and third passes only.
                                if (!isCriticalActRunning)
                                {
                                    this.getSignalStrength(ref enNewStrength);
                                    if (oldStrength != enNewStrength)
                                    {
                                        oldStrength = enNewStrength;
                                        this.onSignalStrengthChanged(oldStrength);
                                    }
                                }

                                if (!continueThread)
                                    break;
                                Thread.Sleep(500);

                                if (!isCriticalActRunning)
                                {
                                    // Only quality changes are acted on. A change to eOutOfRange
                                    // or 0 while isCurrentConnected is true raises
                                    // NetworkStateChanged Unavailable (10603) and calls
                                    // Disconnect; the same drop during the connecting phase only
                                    // updates the cache. Any other new value raises Available
                                    // (10602).
                                    this.getCurrentNetworkState(ref newQuality);
                                    if (newQuality != curNetworkQuality)
                                    {
                                        curNetworkQuality = newQuality;
                                        if (curNetworkQuality == INTEL_SIG_QUALITY.eOutOfRange ||
                                            curNetworkQuality == 0)
                                        {
                                            //Fire Network Unavailable Event when device disconnects
                                            if (isCurrentConnected)
                                            {
                                                // A hibernation flag set by the host is consumed
                                                // here. The continue skips only the rest of this
                                                // pass, so polling goes on.
                                                if (IsCallFromHibernate)
                                                {
                                                    IsCallFromHibernate = false;
                                                    continue;
                                                }

                                                this.onNetworkStateChanged(10603, "Signal quality dropped significantly, network unavailable.", NetworkStateType.Unavailable);
                                                bugHandler.Log(LogInfoLevel.Info, "Firing Disconnection signal strngth =0", "CyreZo");
                                                this.Disconnect();
                                                bugHandler.Log(LogInfoLevel.Info, "signal strngth =" + curNetworkQuality, "CyreZo");
                                            }
                                        }
                                        else
                                        {
                                            this.onNetworkStateChanged(10602, "Signal quality increased significantly, network available.", NetworkStateType.Available);

                                        }

                                    }
                                }

                                if (!continueThread)
                                    break;
                            }
                        }// idle-state

					}

					// Called on every pass, whether or not the plugin is ready or the radio on,
					// just before the 2 s sleep.
					INTEL_CALEXICO.StartTraceEvent();

					// sleep for some time before next iteration
					Thread.Sleep(2000);

				}// work-loop
			}// while the device is not closed
		}// runMurocProcesses

		/// <summary>
		/// stops the background thrdMuroc thread
		/// </summary>
		private void stopThread()
		{
            // Only clears continueThread; the worker notices at its next check, leaves the inner
            // loop and falls back to waiting on shutdownDevice, so the thread itself keeps running
            // until CloseDevice signals it.
            try
            {
                Monitor.Enter(this);
                continueThread = false;
            }
            catch (Exception e)
            {
                bugHandler.Log(e, "CyreZo"); ;
            }
            finally
            {
                Monitor.Exit(this);
            }
		}

		/// <summary>
		/// start the background thrdMuroc thread
		/// </summary>
		private void startThread()
		{
            // Counterpart of stopThread. Polling does not begin the moment the thread starts: the
            // worker first waits up to 5 s on shutdownDevice before entering the inner loop.
            try
            {
                Monitor.Enter(this);
                continueThread = true;
            }
            catch (Exception e)
            {
                bugHandler.Log(e, "CyreZo");
            }
            finally
            {
                Monitor.Exit(this);
            }
		}
		#endregion // thread-member-funcitons

		#region notification-triggers

		/// <summary>
		/// to notify the privatly defined event DeviceInitialized by triggering it
		/// </summary>
		/// <param name="code">code for notification</param>
		/// <param name="message">message for notification</param>
		private void onDeviceInitialized(int code, string message)
		{
			// Invoked directly on the calling thread, so OpenDevice does not return until every
			// handler has finished.
			if (DeviceInitialized != null)
				DeviceInitialized(NetworkType.WiFi,code,message);
		}//  onDeviceInitialized

		/// <summary>
		/// To set current network 
		/// </summary>
		/// <param name="connectedMAC"></param>
		private void setCurrentNetwork(String connectedMAC)
		{

			// Finds the scanned entry whose MAC matches the association and makes it
			// currentNetwork, marked with the phase the flags show; with no match currentNetwork
			// becomes null and the worker treats nothing as current.
			Network[] networks;
			int i;
			try
			{
				networks = null;
				// A fresh scan rather than the cache, so the association just made is in the list;
				// the result also replaces foundNetworks.
				this.getAPList(ref networks, true);
			}
			catch(Exception excp)
			{
				// Falls back to the previous cache only if the scan itself throws out of
				// getAPList.
				networks = this.foundNetworks;
				bugHandler.Log(excp, "CyreZo") ;;
			}
			
			if(networks != null)
			{
				for(i=0;i<networks.Length; i++)
				{
					// Compared upper-cased on both sides, so letter case in either MAC does not
					// matter.
					if(	((WLANNetwork)networks[i]).MACAddress.ToUpper()  ==  connectedMAC.ToUpper() )
					{
						bugHandler.Log(LogInfoLevel.Debug,
										"After Scanning in connected MAC is matched."+connectedMAC, 
										"CyreZo");
					   	m_ConnectedMAC  = connectedMAC.ToUpper();
							
					   	// if profile has SSID empty, it implies SSID broadcast is disabled.
					   	// we assign the profile's SSID to it.
					   	if (((WLANNetwork)networks[i]).SSID == "")
					   	{
					  			// m_ConnectedProfile must already hold a WLANProfile here; both
					  			// Connect paths assign it just before calling this method, which
					  			// the hidden-SSID branch needs.
					  			bugHandler.Log(LogInfoLevel.Debug, 
				  				   "Non broadcast ssid " + ((WLANProfile)m_ConnectedProfile).GeneralInformation.SSID, 
								  "CyreZo");
									 
								((WLANNetwork)networks[i]).SSID = ((WLANProfile)m_ConnectedProfile).GeneralInformation.SSID;
					   	}

						// The phase flags set by Connect decide the state: connected gives
						// Authenticated, connecting gives Associated, and with neither the entry
						// stays Available from the scan and curNetState is left as it was.
						if (isCurrentConnected)
						{
							networks[i].State = NetworkStateType.Authenticated;
							curNetState = NetworkStateType.Authenticated;
						}
						else if (( (!isCurrentConnected) &&(isCurrentConnecting)))
						{
							networks[i].State = NetworkStateType.Associated;
							curNetState = NetworkStateType.Associated;
						}
							
						// The matched entry object itself becomes currentNetwork, the same
						// instance that sits in the array sent to listeners and, after a
						// successful scan, in foundNetworks.
						this.currentNetwork=networks[i];
						

						// Listeners receive the rescanned list with the connected entry already
						// marked, and the loop stops at the first match.
						this.onNetworksAutoScanned(networks, 11003, "Auto scanning of networks completed."); 
						break;
					}
				}

				// Reached only when the loop ran off the end; a break leaves i below Length.
				// Example: three scanned networks and no match leave i at 3, so currentNetwork
				// becomes null.
				if( i >= networks.Length)
				{
					this.currentNetwork = null;
				}
			}
				
			else
				this.currentNetwork = null;
				
		}//setCurrentNetwork
		#endregion // notification-triggers

		#region data-retrieval

		/// <summary>
		/// uses Calexico API to get the networks in range
		/// fills the inline of foundNetworks also
		/// </summary>
		/// <param name="networks">A network array is created and assigned to this reference</param>
		private void getAPList(ref Network[] networks,bool skipCache)
		{

			// Converts the driver's unmanaged scan list into WLANNetwork objects. skipCache false
			// calls GetAPList, used only by ScanForNetworks; true calls GetAPList2, used by the
			// worker, OpenDevice, Connect and setCurrentNetwork. The result goes back through
			// networks and, in the finally below, into foundNetworks.
			try
			{
				IntPtr ptrNetworkList=IntPtr.Zero;
				if(!skipCache) 
					INTEL_CALEXICO.GetAPList(out ptrNetworkList);
				else
					INTEL_CALEXICO.GetAPList2(out ptrNetworkList);
				
				// A zero pointer or a Count of 0 leaves networks as passed in, and every caller
				// here passes null.
				if( ptrNetworkList != IntPtr.Zero)
				{
					// The header holds Count and a pointer to the first entry; the entries follow
					// one another in memory.
					INTEL_SCAN_LIST netlist=(INTEL_SCAN_LIST)Marshal.PtrToStructure(
						ptrNetworkList, typeof(INTEL_SCAN_LIST));

					if( netlist.Count > 0)
					{
						// Allocated as WLANNetwork[], so every element can be cast to WLANNetwork,
						// as setCurrentNetwork and this loop do.
						networks = new WLANNetwork[netlist.Count];

						IntPtr ptrListEntry = netlist.network;
						for(int i=0; i < netlist.Count; i++)
						{
							INTEL_SCAN_LIST_ENTRY netEntry = 
								(INTEL_SCAN_LIST_ENTRY) Marshal.PtrToStructure(ptrListEntry,
								typeof(INTEL_SCAN_LIST_ENTRY) );

							networks[i]			=	new WLANNetwork();
							((WLANNetwork)networks[i]).SSID	=	netEntry.szSSID;
							((WLANNetwork)networks[i]).Channel	=	netEntry.usChannelId;
							// A network counts as secured only if the driver marks it encrypted
							// and the no-cipher bit of the unicast level is clear. That same bit
							// maps to Disable further down.
							if (netEntry.bEncrypted && ( (netEntry.UnicastEncryptionLevel & INTEL_CONSTANTS.INTEL_NO_CIPHER) != INTEL_CONSTANTS.INTEL_NO_CIPHER))
							{
								((WLANNetwork)networks[i]).IsSecured	=	true;
							}
							else
								((WLANNetwork)networks[i]).IsSecured	=	false;

							((WLANNetwork)networks[i]).MACAddress=INTEL_CALEXICO.ParseMACAddress(netEntry.btBSSID).ToUpper();
		
							

							// signal strength
							SignalStrengthType enSignalStrength=SignalStrengthType.NoSignal ;
							// RSSI maps by thresholds: -51 and above ReallyStrong, then -56
							// Strong, -74 Moderate, -79 Weak, -89 ReallyWeak, anything lower
							// NoSignal. Example: -60 is below -56 but at least -74, so Moderate;
							// -90 gives NoSignal. getSignalStrength uses the same table through
							// the other overload.
							IntelRssiToZMRssi(netEntry.sRssi,	out enSignalStrength);

							((WLANNetwork)networks[i]).SignalStrength = enSignalStrength;
							// supported networks
							if( netEntry.eBand == INTEL_BAND.e802_11a)
								((WLANNetwork)networks[i]).SupportedNetworks.setSupport(WLANNetworkType.a,	true);
							else if (netEntry.eBand == INTEL_BAND.e802_11b)
								((WLANNetwork)networks[i]).SupportedNetworks.setSupport(WLANNetworkType.b, true);
							else if (netEntry.eBand == INTEL_BAND.e802_11g)
								((WLANNetwork)networks[i]).SupportedNetworks.setSupport(WLANNetworkType.g, true);

							// Every scanned entry starts Available; only setCurrentNetwork marks
							// one Associated or Authenticated, and VolumeUnit matches the packet
							// totals getNetworkTraffic reports. Above, only one band flag is set,
							// from eBand, and a band other than a, b or g sets none; below,
							// AuthLevel 1 to 6 map in order to Open, Shared, WPA, WPAPSK, RSNA and
							// RSNA_PSK, and any other level shows as Open.
							networks[i].State			=	NetworkStateType.Available;
							networks[i].TypeOfNetwork	=	NetworkType.WiFi;
							networks[i].VolumeUnit		=	"Packets";

							// authentication mode
							if( netEntry.AuthLevel == 1)
								((WLANNetwork)networks[i]).AuthenticationMode = WLANAuthMode.Open;
							else if( netEntry.AuthLevel == 2)
								((WLANNetwork)networks[i]).AuthenticationMode = WLANAuthMode.Shared;
							else if( netEntry.AuthLevel == 3)
								((WLANNetwork)networks[i]).AuthenticationMode = WLANAuthMode.WPA;
							else if( netEntry.AuthLevel == 4)
								((WLANNetwork)networks[i]).AuthenticationMode = WLANAuthMode.WPAPSK;
							else if( netEntry.AuthLevel == 5)
								((WLANNetwork)networks[i]).AuthenticationMode = WLANAuthMode.RSNA;
							else if( netEntry.AuthLevel == 6)
								((WLANNetwork)networks[i]).AuthenticationMode = WLANAuthMode.RSNA_PSK;
							else 
								((WLANNetwork)networks[i]).AuthenticationMode = WLANAuthMode.Open;

							// operating mode
							switch(netEntry.eOpMode)
							{
							// eBss and any unlisted mode show as AccessPoint; only eIbss shows as
							// ad hoc.
							case INTEL_OPMODE.eBss:
								((WLANNetwork)networks[i]).OperatingMode = WLANOpMode.AccessPoint;
								break;
							case INTEL_OPMODE.eIbss:
								((WLANNetwork)networks[i]).OperatingMode = WLANOpMode.Ad_hocMode;
								break;
							default:
								((WLANNetwork)networks[i]).OperatingMode = WLANOpMode.AccessPoint;
								break;
							}

							// encryption 
							
							if( (netEntry.UnicastEncryptionLevel & INTEL_CONSTANTS.INTEL_WEP40_CIPHER) == INTEL_CONSTANTS.INTEL_WEP40_CIPHER)
								((WLANNetwork)networks[i]).DataEncryption = WLANDataEncr.WEP;
							else if( (netEntry.UnicastEncryptionLevel & INTEL_CONSTANTS.INTEL_TKIP_CIPHER) == INTEL_CONSTANTS.INTEL_TKIP_CIPHER)
								((WLANNetwork)networks[i]).DataEncryption = WLANDataEncr.TKIP;
							else if( (netEntry.UnicastEncryptionLevel & INTEL_CONSTANTS.INTEL_WRAP_CIPHER) == INTEL_CONSTANTS.INTEL_WRAP_CIPHER)
								((WLANNetwork)networks[i]).DataEncryption = WLANDataEncr.CCMP;
							else if( (netEntry.UnicastEncryptionLevel & INTEL_CONSTANTS.INTEL_CCMP_CIPHER) == INTEL_CONSTANTS.INTEL_CCMP_CIPHER)
								((WLANNetwork)networks[i]).DataEncryption = WLANDataEncr.CCMP;
							else if( (netEntry.UnicastEncryptionLevel & INTEL_CONSTANTS.INTEL_WEP104_CIPHER) == INTEL_CONSTANTS.INTEL_WEP104_CIPHER)
								((WLANNetwork)networks[i]).DataEncryption = WLANDataEncr.WEP;
							else if( (netEntry.UnicastEncryptionLevel & INTEL_CONSTANTS.INTEL_CKIP_CIPHER) == INTEL_CONSTANTS.INTEL_CKIP_CIPHER)
								((WLANNetwork)networks[i]).DataEncryption = WLANDataEncr.WEP_COMP;
							else if( (netEntry.UnicastEncryptionLevel & INTEL_CONSTANTS.INTEL_NO_CIPHER) == INTEL_CONSTANTS.INTEL_NO_CIPHER)
								((WLANNetwork)networks[i]).DataEncryption = WLANDataEncr.Disable;
							// The cipher chain just above tests bits in a fixed order and the
							// first set one wins: WEP40, TKIP, WRAP, CCMP, WEP104, CKIP, then
							// no-cipher. Example: a level with both the TKIP and CCMP bits shows
							// as TKIP, and WRAP and CCMP both show as CCMP; a level with none of
							// these bits keeps the WLANNetwork default. The pointer then advances
							// by one entry's marshalled size.
							ptrListEntry = (IntPtr)((long)ptrListEntry + Marshal.SizeOf(netEntry));
						}// for
					}// count
				}// list not null
			}
			catch( Exception exception)
			{
				// An exception part-way through is logged and leaves the remaining array slots
				// null; the finally still publishes whatever networks holds to foundNetworks, so
				// the cache follows the latest call even when that call failed.
				bugHandler.Log(exception, "CyreZo") ;;
			}
			finally
            {
				// set the publicly available network
				this.foundNetworks = networks;
			}

		}// getAPList

		/// <summary>
		/// gets network traffic from Calexico
		/// </summary>
		/// <param name="sent">binded to sent bytes</param>
		/// <param name="recd">binded to received bytes</param>
		private void getNetworkTraffic(ref int sent,ref int recd)
		{
			// Reports cumulative packet totals from the driver rather than bytes; when GetPackets
			// returns false the caller's counts stay as they were, so the worker re-sends the
			// previous totals.
			try
			{
				INTEL_TX_RX_STATS txRxStats = new INTEL_TX_RX_STATS();
				if (INTEL_CALEXICO.GetPackets(ref txRxStats))
				{
					recd		=	txRxStats.RxStats.dwTotalPackets;
					sent		= 	txRxStats.TxStats.dwTotalPackets;
				}
			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}
				
		}//getNetworkTraffic
		/// <summary>
		/// convert intel rssi values to Melsatia Signal Strength
		/// </summary>
		/// <param name="objParam">intel signal parameters</param> 
		/// <param name="enNewStrength">Melsatia Signal strength value</param> 

		private void IntelRssiToZMRssi(INTEL_SIGNAL_PARAMETERS objParam, out SignalStrengthType enNewStrength)
		{
				// map the signal strength as per requirements
				if (objParam.rssi.iValue >= -51)
					enNewStrength = SignalStrengthType.ReallyStrong;
				else if (objParam.rssi.iValue >= -56)
					enNewStrength = SignalStrengthType.Strong;
				else if (objParam.rssi.iValue >= -74)
					enNewStrength = SignalStrengthType.Moderate;
				else if (objParam.rssi.iValue >= -79)
					enNewStrength = SignalStrengthType.Weak;
				else if (objParam.rssi.iValue >= -89)
					enNewStrength = SignalStrengthType.ReallyWeak;
				else
					enNewStrength = SignalStrengthType.NoSignal;

		}

		/// <summary>
		/// To convert intel rssi to Melsatia rssi
		/// </summary>
		/// <param name="shIntelRssi"></param>
		/// <param name="enNewStrength"></param>
		private void IntelRssiToZMRssi(short shIntelRssi, out SignalStrengthType enNewStrength)
		{
			// map the signal strength as per requirements
			if (shIntelRssi >= -51)
				enNewStrength = SignalStrengthType.ReallyStrong;
			else if (shIntelRssi >= -56)
				enNewStrength = SignalStrengthType.Strong;
			else if (shIntelRssi >= -74)
				enNewStrength = SignalStrengthType.Moderate;
			else if (shIntelRssi >= -79)
				enNewStrength = SignalStrengthType.Weak;
			else if (shIntelRssi >= -89)
				enNewStrength = SignalStrengthType.ReallyWeak;
			else
				enNewStrength = SignalStrengthType.NoSignal;

		}
		/// <summary>
		/// connects to Calexico API to get the Signal Strength
		/// </summary>
		/// <param name="enNewStrength">reference to hold new signal strength</param>
		private void getSignalStrength(ref SignalStrengthType enNewStrength)
		{
			INTEL_SIGNAL_PARAMETERS signalParams;
			signalParams = new INTEL_SIGNAL_PARAMETERS();
			// A failed GetSignalStrength leaves enNewStrength as it was, so the worker sees no
			// change and raises no event.
			if (INTEL_CALEXICO.GetSignalStrength(ref signalParams))
				IntelRssiToZMRssi(signalParams,out enNewStrength);
		}

		/// <summary>
		/// To get the Quality of the current NetworkState
		/// </summary>
		/// <param name="newQuality"></param>
		private void getCurrentNetworkState(ref INTEL_SIG_QUALITY newQuality) 
		{
			INTEL_SIGNAL_PARAMETERS signalParams;
			signalParams = new INTEL_SIGNAL_PARAMETERS();
			// Reads the same driver call as getSignalStrength but keeps only eQuality; a failed
			// call reports eUnknownQuality instead of keeping the old value.
			if( INTEL_CALEXICO.GetSignalStrength(ref signalParams))
				newQuality = signalParams.eQuality;
			else
				newQuality =  INTEL_SIG_QUALITY.eUnknownQuality;
		}

		#endregion // data-access

		#region Notfication Triggers

		/// <summary>
		/// to notify privately defined event NetworkSelected
		/// </summary>
		/// <param name="code">code for the notification</param>
		/// <param name="message">message for the notification</param>
		private void onNetworkSelected(int code,string message)
		{
			try
			{
				if(NetworkSelected != null)
				{
					// Handlers are called in turn on the calling thread; an exception from one is
					// logged and the handlers after it are not called.
					foreach(StateChangedDelegate nsDelegate in NetworkSelected.GetInvocationList())
                    {
						nsDelegate(NetworkType.WiFi, code, message);
					}
				}
			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}
		}

		/// <summary>
		/// to notify privately defined event TrafficOccured
		/// </summary>
		/// <param name="sent">The new received Bytes</param>
		/// <param name="recd">The sent bytes to be notified</param>
		private void onTrafficOccurred(int sent,int recd)
		{
            try
            {
                if (curConInfo.IPAddress.Length == 0 || curConInfo.IPAddress == "0.0.0.0")
                {
                    bool bDHCPEnabled;
                    String DefaultGateway, IpAddress;

                    // device.Name selects the adapter whose DHCP data is read; the DHCP flag and
                    // gateway returned alongside the address are not used.
                    DevicesUtil.getDHCPData(device.Name, out bDHCPEnabled, out DefaultGateway, out IpAddress);

                    //Getting Current IP Address 
                    curConInfo.IPAddress = IpAddress;
                }

				if (TrafficOccurred != null)
				{
					foreach (TrafficOccurredDelegate toDelegate in TrafficOccurred.GetInvocationList())
					{
						// Each handler is started on a thread-pool thread, so the worker goes on
						// polling without waiting for it.
						toDelegate.BeginInvoke(NetworkType.WiFi, sent, recd,null, null);
					}
				}
			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}
		}

		/// <summary>
		/// to notify privately defined event NetworkStateChanged
		/// </summary>
		/// <param name="code">code for the notification</param>
		/// <param name="message">message for the notification</param>
		/// <param name="newState">New state for the network</param>
		private void onNetworkStateChanged(int code,string message, NetworkStateType newState)
		{
			try
			{
				if(NetworkStateChanged != null)
				{
					// Synchronous; the worker raises 10602 and 10603 from quality changes, Connect
					// and Disconnect raise them too, and each handler is called in turn until one
					// throws.
					foreach(NetworkStateChangedDelegate nscDelegate in NetworkStateChanged.GetInvocationList())
                    {
                        nscDelegate(NetworkType.WiFi, code, message, newState);
                    }
				}
			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}

		}

		
		/// <summary>
		/// To notify the privately defined event NetworkAutoScanned
		/// </summary>
		/// <param name="networks"></param>
		/// <param name="code"></param>
		/// <param name="message"></param>
		private void onNetworksAutoScanned(Network[] networks, int code,string message)
		{ 
            try
            {
                if (NetworksAutoScanned != null)
                {
                    foreach (NetworksAutoScannedDelegate nasDelegate in NetworksAutoScanned.GetInvocationList())
                    {
                        // Started asynchronously per handler. networks can be null (scan start, an
                        // empty or failed scan, device close), so handlers must accept a null
                        // list.
                        nasDelegate.BeginInvoke(NetworkType.WiFi, networks, code, message,
                                                null, null);
                    }
                }
            }
            catch (Exception exception)
            {
                bugHandler.Log(exception, "CyreZo");
            }
		}

		/// <summary>
		/// to notify the rpivately defined event SignalStrengthChanged
		/// </summary>
		/// <param name="enNewRssi">new Signal Strengh to be notified</param>
		private void onSignalStrengthChanged(SignalStrengthType enNewRssi)
		{
            try
            {
                if (SignalStrengthChanged != null)
                {
                    foreach (SignalStrengthDelegate ssDelegate in SignalStrengthChanged.GetInvocationList())
                    {

                        // Asynchronous like the traffic event; the worker raises it only when the
                        // strength category changes.
                        ssDelegate.BeginInvoke(NetworkType.WiFi, enNewRssi, null, null);
                    }
                }
            }
            catch (Exception exception)
            {
                bugHandler.Log(exception, "CyreZo");
            }
		}

		/// <summary>
		/// to notify the privately defined event RadioStatusChanged
		/// </summary>
		/// <param name="bNewRadioStatus">New radio status (true /on,off-false)  to be notified</param>
		private void onRadioStatusChanged(bool bNewRadioStatus)
		{
            try
            {
                if (RadioStatusChanged != null)
                {
                    foreach (RadioStatusDelegate rsDelegate in RadioStatusChanged.GetInvocationList())
                    {
                        // Asynchronous; raised from the worker's power check when the driver's
                        // power mode no longer matches enabled.
                        rsDelegate.BeginInvoke(NetworkType.WiFi, bNewRadioStatus, null, null);
                    }
                }
            }
            catch (Exception exception)
            {
                bugHandler.Log(exception, "CyreZo");
            }
		}

		/// <summary>
		/// To notifythe privately defined event ConnectionStateChanged
		/// </summary>
		/// <param name="code"></param>
		/// <param name="message"></param>
		private void onConnectionStateChanged(int code,string message)
		{
            try
            {
                // Every code except 10202 clears the cached IP and the base-class profileName and
                // zmProfile, including the 10209 association event Connect raises right after
                // setting them; 10202 instead refreshes the IP from the adapter's DHCP data.
                if (code != 10202)
                {
                    curConInfo.IPAddress = "";
                    profileName = "";
                    zmProfile = null;
                }
                else if (code == 10202)
                {
                    bool bDHCPEnabled;
                    String DefaultGateway, IpAddress;

                    DevicesUtil.getDHCPData(device.Name, out bDHCPEnabled, out DefaultGateway, out IpAddress);

                    //Getting Current IP Address 
                    curConInfo.IPAddress = IpAddress;
                }
                if (ConnectionStateChanged != null)
                {
                    // Handlers run in turn on the raising thread, which is the worker when it
                    // reports Associated or Authenticated; one that throws stops the rest and is
                    // logged.
                    foreach (StateChangedDelegate scDelegate in ConnectionStateChanged.GetInvocationList())
                    {
                        scDelegate(NetworkType.WiFi, code, message);
                    }
                }
            }
            catch (Exception exception)
            {
                bugHandler.Log(exception, "CyreZo");
            }
		}

        private void SetNetworksNull()
        {
            // Clears the scan cache and sends listeners a null list with code 11003, the code a
            // finished auto-scan also uses, so hosts drop their network lists when CloseDevice
            // calls this.
            foundNetworks = null;
            this.onNetworksAutoScanned(foundNetworks, 11003, "Device Closed");
        }


    #endregion // notification-triggers

		#region event-createors

        public override void RefreshDeviceData()
        {
           try
            {
            }
            catch (Exception exception)
            {
                bugHandler.Log(exception,"CyreZo");
            }
        }//RefreshDeviceData

		/// <summary>
		/// To initialize the device
		/// </summary>
		/// <returns></returns>
		public override bool OpenDevice()
		{
			bool returnValue		=	false;

			try
			{
				// A second open without CloseDevice only re-marks the device ready and returns
				// true; no scan, thread start or DeviceInitialized event happens.
				if (openCalled)
				{
					bugHandler.Log(LogInfoLevel.Debug, "Device Already Opened", "CyreZo");
					this.isReady        =   returnValue =   true;
					return true;
				}

                // openCalled is set under the same lock as the critical flag and before any driver
                // work, so a second caller takes the early return above.
                lock (this)
                {
                    this.isCriticalActRunning = true;
                    openCalled = true;
                }

                //************Releasing 1xconfig EXE**************

                bugHandler.Log(LogInfoLevel.Debug,"Releasing 1xConfig","CyreZo");
                // Done before the adapters are enumerated; CloseDevice repeats it as its last
                // driver step.
                INTEL_CALEXICO.ReleaseConfigExe();
                //************************************************

				//************INITIALIZING DEVICE **************
				
				IntPtr	ptrAdapterList	=	IntPtr.Zero;
				IntPtr	ptrAdapterEntry	=	IntPtr.Zero;
				// Size of one marshalled adapter entry, used to step from entry to entry in the
				// unmanaged list.
				int		size			=	Marshal.SizeOf(typeof(INTEL_ADAPTER_LIST_ENTRY));
				// The driver returns a pointer to a list header holding Count and the address of
				// the first entry; entries are contiguous.
				INTEL_CALEXICO.EnumerateDevices(out ptrAdapterList);

				// if the adapter list is not null
				// iterate it
				// to find the desired adapter, Living in PROSET Mode
				if (ptrAdapterList != IntPtr.Zero)
				{
					INTEL_ADAPTER_LIST adapterList =
						(INTEL_ADAPTER_LIST)Marshal.PtrToStructure(ptrAdapterList, typeof(INTEL_ADAPTER_LIST));
					if (adapterList.Count > 0)
					{
						ptrAdapterEntry = adapterList.adapter;
						for(int i=0; i< adapterList.Count;i++)
						{
							INTEL_ADAPTER_LIST_ENTRY adapterEntry =
								(INTEL_ADAPTER_LIST_ENTRY)Marshal.PtrToStructure(
								ptrAdapterEntry,
								typeof(INTEL_ADAPTER_LIST_ENTRY));
							// Only entries with bPROSetEnabled are used; the others are skipped
							// but still stepped over by the pointer advance at the end of the
							// loop.
							if(adapterEntry.bPROSetEnabled)
							{
								// The first qualifying entry creates a fresh CCXNetworkAdapter. On
								// a later one, or on a reopen after CloseDevice, a new adapter
								// object replaces the old one after copying its identity, driver,
								// MAC and support fields, so values set earlier, such as a
								// host-assigned Name, survive. When several entries qualify, the
								// last one decides the final device.
								if (device == null)
								{
									device		=	new CCXNetworkAdapter();
								}
                                else
                                {
                                    HardwareDevice previousDevice=device;
                                    device	=	new CCXNetworkAdapter();
                                    ((NetworkAdapter)device).ClassGUID= ((NetworkAdapter)previousDevice).ClassGUID;
                                    device.DescriptiveName= previousDevice.DescriptiveName;
                                    device.Driver= previousDevice.Driver;
                                    device.Firmware= previousDevice.Firmware; 
                                    device.IsPresent= previousDevice.IsPresent;
                                    ((NetworkAdapter)device).MACAddress= ((NetworkAdapter)previousDevice).MACAddress;
                                    device.Manufacturer= previousDevice.Manufacturer;
                                    device.Name= previousDevice.Name;
                                    device.SupportedNetworks= previousDevice.SupportedNetworks;
                                    ((NetworkAdapter)device).PlugNPlayID= ((NetworkAdapter)previousDevice).PlugNPlayID;
                                }
									

								// Name is taken from the driver only when it is blank, while the
								// description, class GUID and MAC are overwritten from the driver
								// each time.
								if (device.Name.Trim().Length == 0)
									device.Name			=	adapterEntry.szAdapterName;
								device.DescriptiveName	=	adapterEntry.szAdapterDescription;
								((NetworkAdapter)device).ClassGUID	=	adapterEntry.szAdapterClsguid;
								string macAddress		=	"";
								// The adapter's own MAC comes from WLANGetMacAddr, not from the
								// list entry.
								INTEL_CALEXICO.WLANGetMacAddr(ref macAddress);
								((NetworkAdapter)device).MACAddress		= macAddress;
								device.SupportedNetworks.setSupport(NetworkType.WiFi, true);

								string driverVersion="";
								string vendor="";
								// The driver version comes from GetVersionNumber for this
								// adapter's description; the vendor it returns is not used.
								INTEL_CALEXICO.GetVersionNumber
									(adapterEntry.szAdapterDescription, ref driverVersion, ref vendor);
								device.Driver= driverVersion;
								device.Manufacturer="Intel";

								// get CCX information
								int currentPower = 0;
								INTEL_TX_POWER_LEVEL txPowerLevel = new INTEL_TX_POWER_LEVEL();
								txPowerLevel.PowerLevelDbm = new int[INTEL_CONSTANTS.INTEL_MAX_TX_POWER_LEVEL];
								INTEL_CCX_VERSION_NUMBER ccxVersion = new INTEL_CCX_VERSION_NUMBER();
								// CurrentPower, AvailablePowerLevels and CCXVersion are set only
								// when GetCCX succeeds; otherwise this open leaves them as the new
								// adapter object was constructed.
								if(INTEL_CALEXICO.GetCCX(ref currentPower, ref txPowerLevel, ref ccxVersion))
								{
									double pow=0;
									// Each value is treated as dBm and turned into milliwatts with
									// 10^(value/10), then cut to one digit after the point.
									// Example: 15 gives 31.62..., shown as 31.6; 20 gives 100 with
									// no point and is shown as 100.
									pow =  Math.Pow(10,((double)currentPower/10));
									((CCXNetworkAdapter)device).CurrentPower=Convert.ToString(pow);
									// removing precision
									if(((CCXNetworkAdapter)device).CurrentPower.Length>0 &&
										   ((CCXNetworkAdapter)device).CurrentPower.IndexOf(".") > 0)
										((CCXNetworkAdapter)device).CurrentPower=((CCXNetworkAdapter)device).CurrentPower.Substring(0,((CCXNetworkAdapter)device).CurrentPower.IndexOf(".") +2);				
									
									((CCXNetworkAdapter)device).AvailablePowerLevels="";
									// Each of the first ulSize entries of PowerLevelDbm gets the
									// same conversion and truncation and is appended with a comma
									// and space. Example: levels 0 and 10 build "1, 10, ", which
									// the step below trims to "1, 10".
									for(int l=0; l<(int)txPowerLevel.ulSize;l++)
									{
										pow =  Math.Pow(10,((double)txPowerLevel.PowerLevelDbm[l]/10));
										string pwr = Convert.ToString(pow);

										if(pwr.IndexOf(".")>0 && pwr.Length>0)
											pwr=pwr.Substring(0,pwr.IndexOf(".")+2);

										((CCXNetworkAdapter)device).AvailablePowerLevels+= pwr +", " ;
									}
									// Strips the final comma and space; with ulSize 0 the string
									// stays empty.
									if(((CCXNetworkAdapter)device).AvailablePowerLevels.Length > 0)
										((CCXNetworkAdapter)device).AvailablePowerLevels=
											((CCXNetworkAdapter)device).AvailablePowerLevels.Substring(
											0, ((CCXNetworkAdapter)device).AvailablePowerLevels.Length-2);
									((CCXNetworkAdapter)device).CCXVersion=		ccxVersion.major+"."+ccxVersion.middle+"."+ccxVersion.minor;
								}

                                // For each qualifying adapter EnableMicrosoftClient is called with
                                // false and trace events are initialised; CloseDevice later calls
                                // UnInitializeTraceEvent, and the worker calls StartTraceEvent on
                                // each pass in between.
                                INTEL_CALEXICO.EnableMicrosoftClient(false);

                                // Initialize the trace events
                                INTEL_CALEXICO.InitializeTraceEvent();

							}// if PROSET is enabled adapter
							
							ptrAdapterEntry	=	
								(IntPtr)(ptrAdapterEntry.ToInt64() + size);
						}// for
					}// if list count in not zero
				}// if list is not null
			
				//************DEVICE INITIALIZTION DONE**************
					
				
				//************DRIVER POWER MODE CHECKING**************
				bugHandler.Log(LogInfoLevel.Debug, "Retrieving power mode...","CyreZo");
				// enabled is seeded from the driver before the worker starts, so the worker's
				// first power check raises RadioStatusChanged only if the mode changes after this
				// point.
				enabled = INTEL_CALEXICO.GetPowerMode();
				//******************************************************

				//************ DISCONNECTION OF CURRENT CONNECTION**********
				bugHandler.Log(LogInfoLevel.Debug, 
					"Disassociating existing connections...", 
					"CyreZo");
				// The plugin starts disassociated: whatever association the adapter had is
				// dropped, so the worker finds no current network and begins auto-scanning.
				INTEL_CALEXICO.WLANDisassociate();
				//*******************************************************
				
				//********* SCAN FOR APs on OpenDevice*******************
				bugHandler.Log(LogInfoLevel.Debug, "Active scan for APs...", 
					"CyreZo");
                Network[] networks;
                networks = null;
				// Initial active scan that fills foundNetworks; listeners are not notified of this
				// one.
				getAPList(ref networks,true);
				//***********************************************

				// Activate polling
				bugHandler.Log(LogInfoLevel.Debug, "Initializing thread...",
					"CyreZo");
				this.startThread();
				bugHandler.TraceMessage("Beginning thread...");
				// The thread object is created in the constructor or by CloseDevice and started
				// here. startThread must come first, or the worker would idle in its outer wait.
				thrdMuroc.Start();
			
				// DeviceInitialized 10004 is raised synchronously after isReady is set, so
				// handlers can already use the device.
				this.isReady        =   returnValue =   true;
				bugHandler.Log(LogInfoLevel.Debug, "Muroc device successfully opened."+this.device.Name,"CyreZo");
				// notify the event
				onDeviceInitialized(10004,"Device successfully opened.");
			}
			catch(Exception exception)
			{
				// Any exception reports false and DeviceInitialized 10002 instead of 10004.
				returnValue = false;
				bugHandler.Log(exception, "CyreZo");
				onDeviceInitialized(10002,"Unable to open device.");
			}
			finally
            {
				// The critical flag is dropped whatever the outcome, so the worker can resume its
				// driver calls.
				lock (this)
                {
					isCriticalActRunning = false;
                    this.isReady = true;
                }
			}

			return returnValue;
		}// OpenDevice

		/// <summary>
		/// To close the opened device
		/// </summary>
		/// <returns></returns>
		public override bool CloseDevice()
		{
			bool returnValue = false;

			try
			{
                lock (this)
                {
                    // Keeps the worker off the driver while the device is being torn down.
                    this.isCriticalActRunning = true;
                }
				try 
				{
					// Disconnect from the network
					if(connected)
						this.Disconnect();

					// Listeners learn that the scan list is gone before the worker is stopped.
					this.SetNetworksNull();

					// Kill the polling thread

					if((thrdMuroc.ThreadState & ThreadState.Running) == 0)
						this.stopThread();
					
					// A thread that was never started, because OpenDevice has not run since
					// construction or the last close, has nothing to signal or join.
					if((thrdMuroc.ThreadState & ThreadState.Unstarted) != ThreadState.Unstarted) //If Thread has been started
					{

						// Setting shutdownDevice ends the worker's outer wait; Join gives it 5 s,
						// after which the thread is aborted and joined for up to another 5 s.
						this.shutdownDevice.Set(); // raise the shutdown
						if(!thrdMuroc.Join(5000)) // join and wait for the thread to terminate
						{
							bugHandler.Log(LogInfoLevel.Debug, "Aborting thread...","CyreZo");
							thrdMuroc.Abort();
							thrdMuroc.Join(5000);
						}
                        else
                            bugHandler.Log(LogInfoLevel.Debug, "Thread terminated normally...", "CyreZo");
							
					}
				}
				catch(Exception exception)
				{
					bugHandler.Log(exception, "CyreZo");
				}
				finally
				{
					//close the handle
					if (shutdownDevice != null)
					{
						// The event handle is closed here and a new one created in the outer
						// finally; the worker waits on this handle, which is why it is stopped
						// first.
						shutdownDevice.Close() ;
					}
				}

                bugHandler.Log(LogInfoLevel.Debug,"Disabling StackTrace...","CyreZo");
                // Trace events set up in OpenDevice are torn down only after the worker stops,
                // since the worker calls StartTraceEvent on every pass.
                INTEL_CALEXICO.UnInitializeTraceEvent();

                // RegisterMuroc runs on close when the status is 0, the reverse of the test
                // Connect and Disconnect use.
                if (INTEL_CALEXICO.GetRegisterStatusMuroc() == 0)
                    INTEL_CALEXICO.RegisterMuroc();


				//************Releasing 1xconfig EXE**************
                bugHandler.Log(LogInfoLevel.Debug, "Releasing 1xConfig...", "CyreZo");
				INTEL_CALEXICO.ReleaseConfigExe();
                //************************************************

				returnValue = true;
			}
			catch(Exception exception)
			{
				// An exception from the driver calls above makes the result false, but the finally
				// still resets the open state.
				bugHandler.Log(exception, "CyreZo");
			}
			finally
			{
                // openCalled is reset so that a later OpenDevice goes through the full open path
                // again, with a fresh poller thread and shutdown event.
                lock (this)
                {
                    isCriticalActRunning = false;
                    openCalled = false;
                    thrdMuroc = new Thread(this.runMurocProcesses);
                    thrdMuroc.IsBackground = true;
                    shutdownDevice = new ManualResetEvent(false);
                }
			}

			return returnValue;
		}// CloseDevice

		/// <summary>
		/// To pause any process from the device if any
		/// </summary>
		/// <returns></returns>
		public override bool PauseProcess()
		{
			// Reports success without touching the adapter or the worker.
			bool returnValue = false;
			try
			{
				returnValue = true;
			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}
			finally
			{
			}
			return returnValue;
		}//PauseProcess

		/// <summary>
		/// To resume any paused process from the device
		/// </summary>
		/// <returns></returns>
		public override bool ResumeProcess()
		{
			bool returnValue = false;

			try
			{
				returnValue = true;
			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}
			finally
			{
			}

			return returnValue;
		}//ResumeProcess

		

		#endregion // event-creators

		#region ConnectionExtension Function Implementation

		public CurrentConnectionInfo ConnectInfo
		{
			get
			{

				// Returns curConInfo; its IPAddress is filled on the 10202 event and by traffic
				// reports while empty, and cleared by every other connection code.
				return this.curConInfo;
			}
		}

		#endregion

		#region IConnection Implementation
		/// <summary>
		/// To disconnect to the networks
		/// </summary>
		/// <returns></returns>
		public bool Disconnect()
		{
			// Tears down the association and reports it. It is called by hosts, by
			// AbortConnection, by Connect on failure, by CloseDevice and from the worker when the
			// AP or the signal is lost, so it runs on the worker thread as well as on callers'
			// threads.
			bool returnValue = false;
			try
			{
                lock (this)
                {
                    // The worker sets this flag too when it calls Disconnect, so its own later
                    // driver calls in that pass are skipped until the finally clears it.
                    this.isCriticalActRunning = true;
                }
				bugHandler.Log(LogInfoLevel.Info, "Disassociating AP...", "CyreZo") ;

				// State is cleared here only when WLANDisassociate returns true; otherwise
				// currentNetwork is still dropped in finally, but curNetState, the profile and the
				// MAC keep their values.
				if( INTEL_CALEXICO.WLANDisassociate() )
				{
                    // RegisterMuroc is called when GetRegisterStatusMuroc reports 1; CloseDevice
                    // uses the opposite test, 0.
                    if (INTEL_CALEXICO.GetRegisterStatusMuroc() == 1)
                        INTEL_CALEXICO.RegisterMuroc();

						this.curNetState		=	NetworkStateType.Unavailable;
						this.currentNetwork		=	null;
						this.m_ConnectedProfile = null;
						this.m_ConnectedMAC		=	"";
						bugHandler.Log(LogInfoLevel.Info,"Disassociating AP Done...",
							"CyreZo");
				}

				// The result is true whenever no exception occurs, whether or not the driver
				// disassociated, and connected goes false in either case.
				returnValue = true;
				this.connected		=	false;
				// notificaton
				onConnectionStateChanged(10204,"WLAN disconnected.");
				// The reported state is whatever curNetState now holds: Unavailable after a
				// successful disassociation, the earlier state otherwise.
				onNetworkStateChanged(10603,"Network unavailable due to disassociation.",this.curNetState);

			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}
			finally
            {
                // Both phase flags and currentNetwork are cleared on every path, so the worker
                // stops treating any network as current, and WZCSVC is stopped after each
                // disconnect.
                lock (this)
                {
                    this.isCriticalActRunning = false;
				    this.isCurrentConnected = false;
				    isCurrentConnecting = false;
                
                    if (this.currentNetwork!=null)
                        this.currentNetwork = null;

				    
                }
                ZeroConfigSettings.StopService("WZCSVC");
			}

			return returnValue;
		}//Disconnect

		/// <summary>
		/// To Abort a connection in progress
		/// </summary>
		public bool AbortConnection()
		{
			// Has no separate in-progress handling: it is exactly Disconnect, including its events
			// and the WZCSVC stop.
			return this.Disconnect();
		}

		/// <summary>
		/// To connect to an available network or a preferred network
		/// </summary>
		/// <param name="profile"></param>
		/// <returns></returns>
		public bool Connect( Profile profile)
		{
			// Returns true only when an AP MAC is found for the new association; the network then
			// stays Associated until the worker's internet check promotes it. A profile with an
			// extension that asks for Windows authentication, or that uses TLS while it has an
			// extension, goes through WZCSVC; every other profile is translated into an
			// INTEL_WLAN_PROFILE and applied with SetProfile and SetAssociatedAP.
			bool returnValue = false;
			
			INTEL_WLAN_PROFILE wlanProfile = default(INTEL_WLAN_PROFILE);

			ushort[] adjustedCert;
			ushort[] actualCert;
			int i;
			WLANProfile muProfile;
			string macAddress="";
                             
			// Any previous connection state is dropped before the attempt, so a failed Connect
			// leaves no current network behind even if one existed.
			curNetState = NetworkStateType.Unavailable;
			currentNetwork	= null;
			m_ConnectedMAC = "";
			m_ConnectedProfile = null;

			isCurrentConnecting = isCurrentConnected = false;


			try
			{
				if(!bMultipleProfiles)
				{
					lock(this)
					{
						this.isCriticalActRunning = true;
					}
				}

				// A profile that is not a WLANProfile throws here; the catch logs it and the
				// method returns false with connected cleared.
				muProfile	=	(WLANProfile)profile;
				
				// profileName and zmProfile are base-class fields; the 10209 association event
				// raised on success clears both again in onConnectionStateChanged.
				profileName	=	profile.Name;

				zmProfile = profile;
				//**********DISCONNECT PREVIOUS CONNECTIONS**************
				try
				{
					bugHandler.Log(LogInfoLevel.Debug,"Disassociate existing connections...",
						"CyreZo");
					// Any existing association is dropped and given 500 ms before the new one is
					// attempted; a failure here is only logged.
					INTEL_CALEXICO.WLANDisassociate();
					Thread.Sleep(500);
				}
				catch(Exception ex)
				{
					bugHandler.Log(ex, "CyreZo");
				}
				//**********DISCONNECT PREVIOUS CONNECTIONS-END**************
					

				//Changes for WCZ EAP authentication

				if (profile.Extension!=null)
				{	
					// This path returns from inside the try, so the driver-profile code below
					// never runs for these profiles; the finally still records connected and
					// clears the critical flag.
					if (((ProfileExtension1)(profile.Extension)).IsWindowsAuthEnabled || muProfile.SecurityInformation.AuthenticationType == WLANAuthType.TLS)
					{
						bool createStatus = false ;

						// Windows-authentication profiles pass 1 as the last CreateZCProfile
						// argument and TLS profiles 2; the key index goes in as its integer value
						// plus one.
						if (((ProfileExtension1)(profile.Extension)).IsWindowsAuthEnabled)
							createStatus = ZeroConfigSettings.CreateZCProfile (((NetworkAdapter)this.device).ClassGUID, muProfile.GeneralInformation.SSID, 
								muProfile.SecurityInformation.NetworkAuthentication, 
								muProfile.SecurityInformation.DataEncryption, 
								muProfile.EncryptionInformation.Key,
								((int)muProfile.EncryptionInformation.KeyIndex + 1), 
								muProfile.SecurityInformation.Is8021xEnabled,1,1);




						// Checked after the Windows-authentication call, so a profile with both
						// settings is created twice and createStatus holds the result of this
						// second call.
						if ( muProfile.SecurityInformation.AuthenticationType == WLANAuthType.TLS)
							createStatus = ZeroConfigSettings.CreateZCProfile (((NetworkAdapter)this.device).ClassGUID, muProfile.GeneralInformation.SSID, 
								muProfile.SecurityInformation.NetworkAuthentication, 
								muProfile.SecurityInformation.DataEncryption, 
								muProfile.EncryptionInformation.Key,
								((int)muProfile.EncryptionInformation.KeyIndex + 1), 
								muProfile.SecurityInformation.Is8021xEnabled,1,2);
						if (createStatus)
						{
						
							string MACAdd = "";
						
							// WZCSVC is started only after the profile exists, then given 2 s
							// before the scan.
							ZeroConfigSettings.StartService("WZCSVC");
							Thread.Sleep(2000);
						
						
							Network[] networks;
							networks = null;
							// Listeners get the scan-started event, then the completed event only
							// when the scan returned a list.
							this.onNetworksAutoScanned(null, 11002, "Auto scanning of networks started.");
							getAPList(ref networks,true);
							if (networks != null)
								this.onNetworksAutoScanned(networks, 11003, "Auto scanning of networks completed.");
						
							int nWaitInterval = 500;

							// Two 1 s waits that keep Windows Forms messages pumping; if the radio
							// is found off at either check the method returns false at once.
							for (int n=0;n<2;n++)
							{
								if (!enabled)
									return returnValue ;
							
								System.Windows.Forms.Application.DoEvents();
							
								Thread.Sleep(1000);
							}
							MACAdd = "";

							// Windows-authentication profiles poll every 1000 ms, other profiles
							// on this path every 500 ms.
							if (((ProfileExtension1)(profile.Extension)).IsWindowsAuthEnabled)
								nWaitInterval = 1000 ;
						

							// Up to 15 polls of the AP MAC through DevicesUtil, so the wait is at
							// most 7.5 s at 500 ms or 15 s at 1000 ms; the first non-blank MAC
							// ends it.
							for (int k=0;k<15;k++)
							{
								Thread.Sleep(nWaitInterval);
								GetConnectedAPAddress (ref MACAdd);
								if (MACAdd.Trim().Length!=0)
									break;
							}

							// No AP after the wait counts as failure; a single-profile call
							// disconnects, while a multi-profile call leaves that to the next
							// attempt.
							if (MACAdd.Trim().Length==0)
							{
								bugHandler.Log(LogInfoLevel.Debug, "Unable to found MAC Address ", "CyreZo");
								if(!bMultipleProfiles)
									Disconnect();
							}
							else
							{
								// Order matters: MAC and profile are stored and
								// isCurrentConnecting set before setCurrentNetwork, which reads
								// the profile for hidden SSIDs and the phase flag for the network
								// state.
								m_ConnectedMAC = MACAdd.ToUpper();
							
								bugHandler.Log(LogInfoLevel.Debug, "MAC Address found for WZC profile: " + m_ConnectedMAC , "CyreZo");
							
								m_ConnectedProfile	= profile;
								bugHandler.Log(LogInfoLevel.Debug, "Muroc-WZC Associated with MAC " + m_ConnectedMAC ,"CyreZo");
								isCurrentConnecting = true;
								setCurrentNetwork(m_ConnectedMAC);
								onConnectionStateChanged(10209,"WLAN connected.<<"+m_ConnectedMAC+">>");
								onNetworkStateChanged(10602,"WLAN network available.",this.curNetState);
								returnValue			= true;
							}
						} 
						
						// Any failure on this path stops WZCSVC again and waits 2 s before
						// returning false.
						if (!returnValue)
						{
							bugHandler.Log(LogInfoLevel.Debug, "Service stopped due to ZC Profile failed", "CyreZo");
							ZeroConfigSettings.StopService("WZCSVC");
							Thread.Sleep(2000);
						}
						return returnValue;


					}
				}
			//Changes Ends for the WCZ EAP authentication


				wlanProfile = new INTEL_WLAN_PROFILE();
				// The struct first receives defaults from InitValues and then from the driver's
				// InitializeWlanProfile; fields not set below keep those defaults.
				INTEL_WLAN_PROFILE.InitValues(ref wlanProfile);
				INTEL_CALEXICO.InitializeWlanProfile(ref wlanProfile);
				
				wlanProfile.szProfileName	= STR_INTEL_WLAN_PROFNAME;
				wlanProfile.szESSID			= muProfile.GeneralInformation.SSID;

				// Ad hoc maps to eIbss and AccessPoint to eBss; any other mode is passed as
				// eUnknownMode.
				if( muProfile.GeneralInformation.OperatingMode == WLANOpMode.Ad_hocMode)
					wlanProfile.eOpMode	=	INTEL_OPMODE.eIbss;
				else if( muProfile.GeneralInformation.OperatingMode == WLANOpMode.AccessPoint)
					wlanProfile.eOpMode	=	INTEL_OPMODE.eBss;
				else
					wlanProfile.eOpMode	=	INTEL_OPMODE.eUnknownMode;

				// Each host authentication mode maps to its driver counterpart, the reverse of
				// ImportProfiles; unlisted modes become eUnknownAuth.
				switch(muProfile.SecurityInformation.NetworkAuthentication)
				{
					case WLANAuthMode.Open:
						wlanProfile.eAuthMode = INTEL_AUTHMODE.eOpen;
						break;
					case WLANAuthMode.Shared:
						wlanProfile.eAuthMode = INTEL_AUTHMODE.eShared;
						break;
					case WLANAuthMode.RSNA:
						wlanProfile.eAuthMode = INTEL_AUTHMODE.eRsn;
						break;
					case WLANAuthMode.RSNA_PSK:
						wlanProfile.eAuthMode = INTEL_AUTHMODE.eRsn_Psk;
						break;
					case WLANAuthMode.WPA:
						wlanProfile.eAuthMode = INTEL_AUTHMODE.eWpa;
						break;
					case WLANAuthMode.WPAPSK:
						wlanProfile.eAuthMode = INTEL_AUTHMODE.eWpa_Psk;
						break;
					default:
						wlanProfile.eAuthMode = INTEL_AUTHMODE.eUnknownAuth;
						break;
				}

				if (muProfile.SecurityInformation.CiscoExtensionsEnabled)
				{
					// The Cisco base mask is set, then the radio and mixed-cell bits.
					// ImportProfiles reads the radio, mixed-cell and CCKM bits back.
					wlanProfile.dwCiscoFeatures	= INTEL_CONSTANTS.INTEL_CISCO_DEFAULTS;
					if (muProfile.SecurityInformation.CiscoRadioSupport)
						wlanProfile.dwCiscoFeatures |= INTEL_CONSTANTS.INTEL_CISCO_RADIO_MEASUREMENT;
					if (muProfile.SecurityInformation.CiscoMixedCells)
						wlanProfile.dwCiscoFeatures |= INTEL_CONSTANTS.INTEL_CISCO_MIXED_CELL;
				}
				else
					wlanProfile.dwCiscoFeatures		=	0;

				// The encryption choice drives the key handling below; CCMP and TKIP map directly,
				// Disable to eNoWep, and anything unlisted to eUnknownAlg.
				switch(muProfile.SecurityInformation.DataEncryption)
				{
					case WLANDataEncr.CCMP:
						wlanProfile.eAlgorithm			=	INTEL_ALGORITHM.eCcmp;
						break;
					case WLANDataEncr.WEP_COMP:
						// The key size picks the 40-bit variant for Size40bit or Size5bit and the
						// 104-bit one for Size128bit or Size104bit; any other size leaves
						// eAlgorithm at its initialised value. The WEP case below follows the same
						// rule.
						if (muProfile.EncryptionInformation.KeySize == WLANKeySize.Size40bit ||
							muProfile.EncryptionInformation.KeySize == WLANKeySize.Size5bit)
							wlanProfile.eAlgorithm = INTEL_ALGORITHM.eCkip40bit;
						else if (muProfile.EncryptionInformation.KeySize == WLANKeySize.Size128bit ||
							muProfile.EncryptionInformation.KeySize == WLANKeySize.Size104bit)
							wlanProfile.eAlgorithm = INTEL_ALGORITHM.eCkip104bit;
						break;
					case WLANDataEncr.TKIP:
						wlanProfile.eAlgorithm			=	INTEL_ALGORITHM.eTkip;
						break;
					case WLANDataEncr.WEP:
						if (muProfile.EncryptionInformation.KeySize == WLANKeySize.Size40bit ||
							muProfile.EncryptionInformation.KeySize == WLANKeySize.Size5bit)
							wlanProfile.eAlgorithm = INTEL_ALGORITHM.eWep40bit;
						else if (muProfile.EncryptionInformation.KeySize == WLANKeySize.Size128bit ||
							muProfile.EncryptionInformation.KeySize == WLANKeySize.Size104bit)
							wlanProfile.eAlgorithm = INTEL_ALGORITHM.eWep104bit;
						break;
					case WLANDataEncr.Disable:
						wlanProfile.eAlgorithm = INTEL_ALGORITHM.eNoWep;
						break;
					default:
						wlanProfile.eAlgorithm = INTEL_ALGORITHM.eUnknownAlg;
						break;
				}
				// default
				wlanProfile.dwProfileType    =   INTEL_CONSTANTS.PROFILE_TYPE_USERPROFILE;
				// Keys are written only for a known algorithm other than eNoWep. WEP and CKIP keys
				// go into one of four numbered slots; TKIP and CCMP keys go into szPsk.
				if( wlanProfile.eAlgorithm != INTEL_ALGORITHM.eUnknownAlg 
					&& wlanProfile.eAlgorithm != INTEL_ALGORITHM.eNoWep)
				{
					// Binary keys are sent as hex and ASCII keys as passphrases; any other key
					// type keeps the initialised eUserAlgorithm.
					if (muProfile.EncryptionInformation.KeyType == WLANKeyType.Binary)
						wlanProfile.eUserAlgorithm	= INTEL_USER_ALGORITHM.eHexKey;
					else if (muProfile.EncryptionInformation.KeyType == WLANKeyType.ASCII)
						wlanProfile.eUserAlgorithm	= INTEL_USER_ALGORITHM.ePassphrase;

					if( wlanProfile.eAlgorithm == INTEL_ALGORITHM.eWep40bit ||
						wlanProfile.eAlgorithm == INTEL_ALGORITHM.eWep104bit ||
						wlanProfile.eAlgorithm == INTEL_ALGORITHM.eCkip40bit ||
						wlanProfile.eAlgorithm == INTEL_ALGORITHM.eCkip104bit)
					{
						// KeyIndex0 to KeyIndex3 select slots 1 to 4 and usKeyID 1 to 4. Hex slots
						// record the key length times two, passphrase slots the plain length.
						// Example: a 10-character hex key at KeyIndex0 gives usKeyID 1 and
						// dwWep1Bytes 20. An empty key resets usKeyID to 0, as does an index
						// outside the four.
						if (muProfile.EncryptionInformation.KeyIndex == WLANKeyIndex.KeyIndex0)
						{
							wlanProfile.usKeyID	=	1;
							if(wlanProfile.eUserAlgorithm == INTEL_USER_ALGORITHM.eHexKey)
							{
								wlanProfile.szWep1		=	muProfile.EncryptionInformation.Key;
								wlanProfile.dwWep1Bytes	=	(uint)(muProfile.EncryptionInformation.Key.Length*2); // encryption.key
								if(wlanProfile.dwWep1Bytes == 0)
									wlanProfile.usKeyID	=	0;
							}
							else
							{
								wlanProfile.szPassphrase1		=	muProfile.EncryptionInformation.Key;
								wlanProfile.dwPassphrase1Bytes	=	(uint)(muProfile.EncryptionInformation.Key.Length);
								if(wlanProfile.dwPassphrase1Bytes == 0)
									wlanProfile.usKeyID	=	0;
							}
						}
							
						else if (muProfile.EncryptionInformation.KeyIndex == WLANKeyIndex.KeyIndex1)
						{
							wlanProfile.usKeyID	=	2;
							if(wlanProfile.eUserAlgorithm == INTEL_USER_ALGORITHM.eHexKey)
							{
								wlanProfile.szWep2		=	muProfile.EncryptionInformation.Key;
								wlanProfile.dwWep2Bytes	=	(uint)(muProfile.EncryptionInformation.Key.Length*2);
								if(wlanProfile.dwWep2Bytes == 0)
									wlanProfile.usKeyID	=	0;
							}
							else
							{
								wlanProfile.szPassphrase2		=	muProfile.EncryptionInformation.Key;
								wlanProfile.dwPassphrase2Bytes	=	(uint)(muProfile.EncryptionInformation.Key.Length);
								if(wlanProfile.dwPassphrase2Bytes == 0)
									wlanProfile.usKeyID	=	0;
							}
						}
						else if (muProfile.EncryptionInformation.KeyIndex == WLANKeyIndex.KeyIndex2)
						{
							wlanProfile.usKeyID	=	3;
							if(wlanProfile.eUserAlgorithm == INTEL_USER_ALGORITHM.eHexKey)
							{
								wlanProfile.szWep3		=	muProfile.EncryptionInformation.Key;
								wlanProfile.dwWep3Bytes	=	(uint)(muProfile.EncryptionInformation.Key.Length*2);
								if(wlanProfile.dwWep3Bytes == 0)
									wlanProfile.usKeyID	=	0;
							}
							else
							{
								wlanProfile.szPassphrase3		=	muProfile.EncryptionInformation.Key;
								wlanProfile.dwPassphrase3Bytes	=	(uint)(muProfile.EncryptionInformation.Key.Length);
								if(wlanProfile.dwPassphrase3Bytes == 0)
									wlanProfile.usKeyID	=	0;
							}
						}
						else if (muProfile.EncryptionInformation.KeyIndex == WLANKeyIndex.KeyIndex3)
						{
							wlanProfile.usKeyID	=	4;
							if(wlanProfile.eUserAlgorithm == INTEL_USER_ALGORITHM.eHexKey)
							{
								wlanProfile.szWep4		=	muProfile.EncryptionInformation.Key;
								wlanProfile.dwWep4Bytes	=	(uint)(muProfile.EncryptionInformation.Key.Length*2);
								if(wlanProfile.dwWep4Bytes == 0)
									wlanProfile.usKeyID	=	0;
							}
							else
							{
								wlanProfile.szPassphrase4		=	muProfile.EncryptionInformation.Key;
								wlanProfile.dwPassphrase4Bytes	=	(uint)(muProfile.EncryptionInformation.Key.Length);
								if(wlanProfile.dwPassphrase4Bytes == 0)
									wlanProfile.usKeyID	=	0;
							}
						}
						else
						{
							wlanProfile.usKeyID	=	0;
						}
					}// if manual mode this field is EAP passphrase 
					else
						wlanProfile.szPsk	=	muProfile.EncryptionInformation.Key;
					
				}// this EAP Method or MANUAL Mode, not using it
				
				// The 802.1X sub-settings are filled only when 802.1X is on; the switches map
				// unrecognised host values to eCredSave, eChallengeNone and ePasswordStatic.
				wlanProfile.bDot1xEnabled	=	muProfile.SecurityInformation.Is8021xEnabled;
				if (muProfile.SecurityInformation.Is8021xEnabled)
				{
					switch(muProfile.SecurityInformation.AuthenticationDetails.CredentialsMode)
					{
						case Dot1XCredMode.credPrompt:
							wlanProfile.eDot1xCredMode			=	INTEL_DOT1X_CREDENTIAL_MODE.eCredPrompt;
							break;
						case Dot1XCredMode.credSSO:
							wlanProfile.eDot1xCredMode			=	INTEL_DOT1X_CREDENTIAL_MODE.eCredSSO;
							break;
						default:
							wlanProfile.eDot1xCredMode			=	INTEL_DOT1X_CREDENTIAL_MODE.eCredSave;
							break;
					}

					switch(muProfile.SecurityInformation.AuthenticationDetails.ChallengeType)
					{
						case Dot1XChallengeType.chlImport:
							wlanProfile.eDot1xChallengeType	=	INTEL_DOT1X_CHALLENGE_TYPE.eChallengeImport;
							break;
						case Dot1XChallengeType.chlReenter:
							wlanProfile.eDot1xChallengeType	=	INTEL_DOT1X_CHALLENGE_TYPE.eChallengeReenter;
							break;
						default:
							wlanProfile.eDot1xChallengeType	=	INTEL_DOT1X_CHALLENGE_TYPE.eChallengeNone;
							break;
					}

					switch(muProfile.SecurityInformation.AuthenticationDetails.PasswordMode)
					{
						case Dot1XPasswdMode.pwdGSM:
							wlanProfile.eDot1xPasswordMode	=	INTEL_DOT1X_PASSWORD_MODE.ePasswordGsm;
							break;
						case Dot1XPasswdMode.pwdOTP:
							wlanProfile.eDot1xPasswordMode	=	INTEL_DOT1X_PASSWORD_MODE.ePasswordOTP;
							break;
						case Dot1XPasswdMode.pwdPIN:
							wlanProfile.eDot1xPasswordMode	=	INTEL_DOT1X_PASSWORD_MODE.ePasswordPin;
							break;
						case Dot1XPasswdMode.pwdSIM:
							wlanProfile.eDot1xPasswordMode	= 	INTEL_DOT1X_PASSWORD_MODE.ePasswordSim;
							break;
						case Dot1XPasswdMode.pwdSmartCard:
							wlanProfile.eDot1xPasswordMode	=	INTEL_DOT1X_PASSWORD_MODE.ePasswordSmartCard;
							break;
						default:
							wlanProfile.eDot1xPasswordMode	=	INTEL_DOT1X_PASSWORD_MODE.ePasswordStatic;
							break;
					}
					// Per-method settings. The credential mode chosen above decides whether user
					// name, password and domain are copied (save mode) or blanked; TLS also copies
					// them in SSO mode.
					switch(muProfile.SecurityInformation.AuthenticationType)
					{
						case WLANAuthType.EAPFAST:
							wlanProfile.sDot1xAlgorithm		=	INTEL_AUTH_ALG.eEapFast;
							break;
						case WLANAuthType.EAPSIM:
							wlanProfile.sDot1xAlgorithm		=	INTEL_AUTH_ALG.eEapSim;
							// EAP-SIM sends only the user identity, as the 802.1X user name, and
							// turns on rate control.
							wlanProfile.szDot1xUsername		=	 ((WLANAuthenticationEAPSIM)muProfile.SecurityInformation.AuthenticationDetails).UserIdentity;
							wlanProfile.bRateCtrlEnabled	=	true;
							break;
						case WLANAuthType.LEAP:
							wlanProfile.sDot1xAlgorithm		=	INTEL_AUTH_ALG.eLeap;
							if(wlanProfile.eDot1xCredMode	==	INTEL_DOT1X_CREDENTIAL_MODE.eCredSave)
							{
								wlanProfile.szDot1xUsername		=	 ((WLANAuthenticationLEAP)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.UserName;
								wlanProfile.szDot1xPassword		=	 ((WLANAuthenticationLEAP)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Password;
								wlanProfile.szDomain			=	 ((WLANAuthenticationLEAP)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Domain;
							}
							else
							{
								wlanProfile.szDot1xUsername		=	"";
								wlanProfile.szDot1xPassword		=	"";
								wlanProfile.szDomain			=	"";
							}

							// AllowCCKM adds the CCKM bit to dwCiscoFeatures even when the Cisco
							// extensions were left off and the field was set to 0 above;
							// ImportProfiles reads that bit back into AllowCCKM.
							if (((WLANAuthenticationLEAP)muProfile.SecurityInformation.AuthenticationDetails).AllowCCKM)
								wlanProfile.dwCiscoFeatures =  wlanProfile.dwCiscoFeatures | INTEL_CONSTANTS.INTEL_CISCO_CCKM;
							break;
						case WLANAuthType.MD5:
							wlanProfile.sDot1xAlgorithm		=	INTEL_AUTH_ALG.eMd5;
							if(wlanProfile.eDot1xCredMode	==	INTEL_DOT1X_CREDENTIAL_MODE.eCredSave)
							{
								wlanProfile.szDot1xUsername		=	 ((WLANAuthenticationMD5)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.UserName ;
								wlanProfile.szDot1xPassword		=	 ((WLANAuthenticationMD5)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Password;
								wlanProfile.szDomain			=	 ((WLANAuthenticationMD5)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Domain;
							}
							else
							{
								wlanProfile.szDot1xUsername		=	"";
								wlanProfile.szDot1xPassword		=	"";
								wlanProfile.szDomain			=	"";
							}
							// MD5 enables both rate control and auto-provisioning.
							wlanProfile.bRateCtrlEnabled	=	true;	
							wlanProfile.bAutoProvision		=	true;		
							break;
						case WLANAuthType.PEAP:
							wlanProfile.sDot1xAlgorithm		=	INTEL_AUTH_ALG.ePeap;
							// PEAP and TTLS share the same tunnel mapping; an unlisted tunnel
							// becomes eNoTun.
							switch(((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).TunnelAuthentication)
							{
								case Dot1xTunnelProtocol.ChapTunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eChapTun;
									break;
								case Dot1xTunnelProtocol.GTCTunnel :
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eGtcTun;
									break;
								case Dot1xTunnelProtocol.MD5Tunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eMd5Tun;
									break;
								case Dot1xTunnelProtocol.MsChapTunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eMsChapTun;
									break;
								case Dot1xTunnelProtocol.MsChapV2Tunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eMsChapV2Tun;
									break;
								case Dot1xTunnelProtocol.PapTunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.ePapTun;
									break;
								case Dot1xTunnelProtocol.TLSTunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eTlsTun;
									break;
								default:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eNoTun;
									break;
							}
							if(wlanProfile.eDot1xCredMode	==	INTEL_DOT1X_CREDENTIAL_MODE.eCredSave)
							{
								wlanProfile.szDot1xUsername		=	 ((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.UserName;
								wlanProfile.szDot1xPassword		=	 ((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Password;
								wlanProfile.szDomain			=	 ((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Domain;
							}
							else
							{
								wlanProfile.szDot1xUsername		=	"";
								wlanProfile.szDot1xPassword		=	"";
								wlanProfile.szDomain			=	"";
							}
							
							// Client Certificate
							adjustedCert = new ushort[100];

							// Certificates are copied into a fixed 100-element buffer: shorter
							// ones are zero-padded and longer ones cut at 100 elements. The length
							// field carries the profile's own stated length; without a certificate
							// the buffer stays zeros and the length 0.
							if(((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificateLength > 0 && 
								((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificate != null)
							{
								actualCert		=   ((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificate;
								for(i=0; i<adjustedCert.Length; i++)
								{
									if(i < actualCert.Length)
										adjustedCert[i]	=	actualCert[i];
									else
										adjustedCert[i]	=	0;
								}
								wlanProfile.usDot1xClientCert	=	adjustedCert;
								wlanProfile.dwClientCertLen		=	(uint)((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificateLength;
							}
							else
							{
								wlanProfile.usDot1xClientCert	=	adjustedCert;
								wlanProfile.dwClientCertLen		=	0;
							}
							
							// Roaming Within Auth Mode
							wlanProfile.szDot1xRoamingUsername	=	 ((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).RoamingUser;

							// CA certificate
							adjustedCert = new ushort[100];
							// The CA certificate goes through the same fixed 100-element copy.
							if(((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).CACertificateLength > 0 && 
								((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).CACertificate != null)
							{
								actualCert		=   ((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).CACertificate;
								for(i=0; i<adjustedCert.Length; i++)
								{
									if(i < actualCert.Length)
										adjustedCert[i]	=	actualCert[i];
									else
										adjustedCert[i]	=	0;
								}
								wlanProfile.usDot1xCACert	=	adjustedCert;
								wlanProfile.dwCACertLen		=	(uint)((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).CACertificateLength;
							}
							else
							{
								wlanProfile.usDot1xCACert	=	adjustedCert;
								wlanProfile.dwCACertLen		=	0;
							}
							wlanProfile.bDot1xIntermCertAllowed=((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).IntermediateCertsAllowed;
							wlanProfile.bDot1xSubDomainAllowed	=	((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).SubDomainAllowed;
							wlanProfile.szDot1xServerName		=	((WLANAuthenticationPEAP)muProfile.SecurityInformation.AuthenticationDetails).Dot1xServerName;
							break;
						case WLANAuthType.TLS:
							wlanProfile.sDot1xAlgorithm		=	INTEL_AUTH_ALG.eTls;
							
							// A certificate store whose string form matches
							// CertSystemStoreCurrentUser switches the credential mode to SSO,
							// overriding the mapping above.
							if( ((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).CertificateStore.ToString() == CertificateSystemStore.CertSystemStoreCurrentUser.ToString() )
								wlanProfile.eDot1xCredMode =  INTEL_DOT1X_CREDENTIAL_MODE.eCredSSO;

							if(wlanProfile.eDot1xCredMode ==  INTEL_DOT1X_CREDENTIAL_MODE.eCredSave || wlanProfile.eDot1xCredMode == INTEL_DOT1X_CREDENTIAL_MODE.eCredSSO)
							{
								wlanProfile.szDot1xUsername		=	 ((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.UserName ;
								wlanProfile.szDot1xPassword		=	 ((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Password;
								
								// For TLS and TTLS the password byte count is the password's
								// character count.
								wlanProfile.dwDot1xPasswordBytes =	(uint)(wlanProfile.szDot1xPassword.Length);
								wlanProfile.szDomain			=	 ((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Domain;
							}
							else
							{
								wlanProfile.szDot1xUsername		=	"";
								wlanProfile.szDot1xPassword		=	"";
								wlanProfile.szDomain			=	"";
							}
							 
							// Client Certificate
							adjustedCert = new ushort[100]; 
							if(((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificateLength > 0 && 
								((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificate != null)
							{
								actualCert		=   ((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificate;
								for(i=0; i<adjustedCert.Length; i++)
								{
									if(i < actualCert.Length)
										adjustedCert[i]	=	actualCert[i];
									else
										adjustedCert[i]	=	0;
								}
								wlanProfile.usDot1xClientCert	=	adjustedCert;
								wlanProfile.dwClientCertLen		=	(uint)((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificateLength;
							}
							else
							{
								wlanProfile.usDot1xClientCert	=	adjustedCert;
								wlanProfile.dwClientCertLen		=	0;
							}

							// CA certificate
							adjustedCert = new ushort[100];
							if(((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).CACertificateLength > 0 && 
								((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).CACertificate != null)
							{
								actualCert		=   ((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).CACertificate;
								for(i=0; i<adjustedCert.Length; i++)
								{
									if(i < actualCert.Length)
										adjustedCert[i]	=	actualCert[i];
									else
										adjustedCert[i]	=	0;
								}
								wlanProfile.usDot1xCACert	=	adjustedCert;
								wlanProfile.dwCACertLen		=	(uint)((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).CACertificateLength;
							}
							else
							{
								wlanProfile.usDot1xCACert	=	adjustedCert;
								wlanProfile.dwCACertLen		=	0;
							}
							wlanProfile.bDot1xIntermCertAllowed=((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).IntermediateCertsAllowed;
							wlanProfile.bDot1xSubDomainAllowed	=	((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).SubDomainAllowed;
							wlanProfile.szDot1xServerName		=	((WLANAuthenticationTLS)muProfile.SecurityInformation.AuthenticationDetails).Dot1xServerName;
							wlanProfile.bAutoProvision			=	true;
							wlanProfile.bRateCtrlEnabled		=	true;
							break;
						case WLANAuthType.TTLS:
							wlanProfile.sDot1xAlgorithm		=	INTEL_AUTH_ALG.eTtls;
							// TTLS repeats the PEAP handling: tunnel mapping, credentials,
							// certificates, roaming user and server checks.
							switch(((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).TunnelAuthentication)
							{
								case Dot1xTunnelProtocol.ChapTunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eChapTun;
									break;
								case Dot1xTunnelProtocol.GTCTunnel :
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eGtcTun;
									break;
								case Dot1xTunnelProtocol.MD5Tunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eMd5Tun;
									break;
								case Dot1xTunnelProtocol.MsChapTunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eMsChapTun;
									break;
								case Dot1xTunnelProtocol.MsChapV2Tunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eMsChapV2Tun;
									break;
								case Dot1xTunnelProtocol.PapTunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.ePapTun;
									break;
								case Dot1xTunnelProtocol.TLSTunnel:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eTlsTun;
									break;
								default:
									wlanProfile.sDot1xTunAlgorithm	=	INTEL_AUTH_TUN_ALG.eNoTun;
									break;
							}
							if(wlanProfile.eDot1xCredMode	==	INTEL_DOT1X_CREDENTIAL_MODE.eCredSave)
							{
								wlanProfile.szDot1xUsername		=	 ((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.UserName;
								wlanProfile.szDot1xPassword		=	 ((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Password;
								
								wlanProfile.dwDot1xPasswordBytes =	(uint)(wlanProfile.szDot1xPassword.Length);
								wlanProfile.szDomain			=	 ((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).UserCredentials.Domain;
							}
							else
							{
								wlanProfile.szDot1xUsername		=	"";
								wlanProfile.szDot1xPassword		=	"";
								wlanProfile.szDomain			=	"";
							}

							// Client Certificate
							adjustedCert = new ushort[100];
							if(((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificateLength > 0 && 
								((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificate != null)
							{
								actualCert		=   ((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificate;
								for(i=0; i<adjustedCert.Length; i++)
								{
									if(i < actualCert.Length)
										adjustedCert[i]	=	actualCert[i];
									else
										adjustedCert[i]	=	0;
								}
								wlanProfile.usDot1xClientCert	=	adjustedCert;
								wlanProfile.dwClientCertLen		=	(uint)((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).ClientCertificateLength;
							}
							else
							{
								wlanProfile.usDot1xClientCert	=	adjustedCert;
								wlanProfile.dwClientCertLen		=	0;
							}

							// Roaming Within Auth Mode
							wlanProfile.szDot1xRoamingUsername	=	 ((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).RoamingUser;

							// CA certificate
							adjustedCert = new ushort[100];
							if(((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).CACertificateLength > 0 && 
								((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).CACertificate != null)
							{
								actualCert		=   ((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).CACertificate;
								for(i=0; i<adjustedCert.Length; i++)
								{
									if(i < actualCert.Length)
										adjustedCert[i]	=	actualCert[i];
									else
										adjustedCert[i]	=	0;
								}
								wlanProfile.usDot1xCACert	=	adjustedCert;
								wlanProfile.dwCACertLen		=	(uint)((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).CACertificateLength;
							}
							else
							{
								wlanProfile.usDot1xCACert	=	adjustedCert;
								wlanProfile.dwCACertLen		=	0;
							}
							wlanProfile.bDot1xIntermCertAllowed=((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).IntermediateCertsAllowed;
							wlanProfile.bDot1xSubDomainAllowed	=	((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).SubDomainAllowed;
							wlanProfile.szDot1xServerName		=	((WLANAuthenticationTTLS)muProfile.SecurityInformation.AuthenticationDetails).Dot1xServerName;
							// Unlike TLS, TTLS turns auto-provisioning off; both enable rate
							// control.
							wlanProfile.bAutoProvision			=	false;
							wlanProfile.bRateCtrlEnabled		=	true;
							break;
						case WLANAuthType.Manual:
							// Manual sends no 802.1X algorithm; unlisted types leave
							// sDot1xAlgorithm at its initialised value.
							wlanProfile.sDot1xAlgorithm	=	INTEL_AUTH_ALG.eNoAuth;
							break;
						default:
							break;
					}
				}

				// A blank roaming user name is replaced by a fixed default before the profile is
				// sent, so every profile carries one, including those without 802.1X.
				if (wlanProfile.szDot1xRoamingUsername.Trim().Length==0)
					wlanProfile.szDot1xRoamingUsername="anonymous@roaming.example";

                // RegisterMuroc runs here when GetRegisterStatusMuroc reports 1, the same test
                // Disconnect uses.
                if (INTEL_CALEXICO.GetRegisterStatusMuroc() == 1)
                    INTEL_CALEXICO.RegisterMuroc();

				// SetProfile stores the profile under the fixed name; SetAssociatedAP then asks
				// the driver to associate using that name.
				if(INTEL_CALEXICO.SetProfile(ref wlanProfile))
				{
					bugHandler.Log(LogInfoLevel.Debug, "Applying Profile " + profile.Name + " ...",
						"CyreZo");
					
					int count				= 0;
					if(INTEL_CALEXICO.SetAssociatedAP(STR_INTEL_WLAN_PROFNAME))
					{
						//*********CHECK FOR CONNECTION*****************
						
						while(!INTEL_CALEXICO.IsConnected())
						{
							count ++;
							// IsConnected is polled with 500 ms sleeps; count reaches 15 after 14
							// sleeps, so the wait gives up after about 7 s and lands in the
							// timeout branch.
							if(count == 15)
							{
								break;
							}
							Thread.Sleep(500);
						}
						if(count < 15)
						{
							
							// if it is connected
							if(INTEL_CALEXICO.IsConnected())
							{
								// set the current network
								macAddress						= "";
								// The AP MAC comes from the driver first and from DevicesUtil when
								// the driver returns a blank one.
								INTEL_CALEXICO.GetAssociatedAP(ref macAddress);

								if(macAddress.Trim().Length == 0 ) GetConnectedAPAddress (ref macAddress);

								if (macAddress.Trim().Length == 0)
								{
									bugHandler.Log(LogInfoLevel.Debug, "Unable to found MAC Address ", "CyreZo");
									if(!bMultipleProfiles)
										Disconnect();
									else
                                        bugHandler.Log(LogInfoLevel.Debug, "Nonbroadcast : Unable to found MAC Address ", "CyreZo");
								}
								else
								{
									// Same order as the service path: MAC, profile and the
									// connecting flag are set before setCurrentNetwork, which
									// reads the profile and the flags.
									m_ConnectedMAC = macAddress.ToUpper();
									m_ConnectedProfile	=  profile;

									isCurrentConnecting = true;
									bugHandler.Log(LogInfoLevel.Debug, "Muroc Associated with MAC " + m_ConnectedMAC ,"CyreZo");
									setCurrentNetwork(m_ConnectedMAC);
									// Association is announced with 10209 and an available network
									// state; Authenticated follows later from the worker.
									onConnectionStateChanged(10209,"WLAN associated.<<"+m_ConnectedMAC+">>");
									onNetworkStateChanged(10602,"WLAN network available.",this.curNetState);
									returnValue			= true;
								}
							}
							else
							{
								// Each failure branch here and below disconnects only for a
								// single-profile call; during Connect(Profile[]) it just logs, and
								// the next attempt disassociates first anyway.
								if(!bMultipleProfiles)
								{
									bugHandler.Log(LogInfoLevel.Debug, 
										"Not Connected after duration...", "CyreZo");
									Disconnect();
								}
								else
									bugHandler.Log(LogInfoLevel.Debug, "Nonbroadcast : Not Connected after duration.", "CyreZo");
							}
						}
						else
						{
							bugHandler.Log(LogInfoLevel.Debug, 
								"Connection Timeout", "CyreZo");
							if(!bMultipleProfiles)
								Disconnect();
							else
								bugHandler.Log(LogInfoLevel.Debug, 
								"Nonbroadcast : Connection Timeout with current profile.", "CyreZo");

						}
					}// Applied connected
					else
					{
						bugHandler.Log(LogInfoLevel.Debug, 
							"Unable to apply profile, terminating...", 
							"CyreZo");
						if(!bMultipleProfiles)
							Disconnect();
						else
							bugHandler.Log(LogInfoLevel.Debug, 
							"Nonbroadcast : Unable to applying profile. ", "CyreZo");

					}
				}// profile is set
				else
				{
					bugHandler.Log(LogInfoLevel.Debug, 
						"Unable to set profile, terminating...", 
						"CyreZo");
					if(!bMultipleProfiles)
						Disconnect();
					else
						bugHandler.Log(LogInfoLevel.Debug, 
						"Nonbroadcast : Unable to set profile. ", "CyreZo");
				}
			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}
			finally
			{
				// The field that CloseDevice reads follows the result of every path.
				this.connected = returnValue;
				if(!bMultipleProfiles)
					lock(this)
					{
						this.isCriticalActRunning = false;
					}
			}

			return returnValue;
		}// Connect



		#region //Muroc Driver POWER ON related functions

		/// <summary>
		/// To Get Mac Address of Current Connected AP.
		/// </summary>
		/// <param name="strMacAddr">Mac Address.</param>
		private void GetConnectedAPAddress(ref string strMacAddr)
		{
			try 
			{
				
				// Reads the AP MAC by the adapter's ClassGUID through DevicesUtil rather than the
				// driver; any exception, including one from a device still null before OpenDevice,
				// yields the empty string that callers treat as not associated.
				strMacAddr		=	DevicesUtil.getAPMacAddress(((NetworkAdapter)this.device).ClassGUID);
                
			}
			catch (Exception exception)
			{
				bugHandler.Log(exception);
				strMacAddr = "";
			}
		}



		/// <summary>
		///To Format the MacAddress to be recognized....
		/// </summary>
		/// <param name="macAddr"></param>
		/// <returns></returns>
		public string formatMACAddress(string macAddr)
		{
			try
			{
				// A colon is placed after every pair of letters or digits, the text is upper-cased
				// and the final character dropped. Example: ab12cd becomes AB:12:CD: and then
				// AB:12:CD. An odd length misplaces the cut: abc becomes AB:C and then AB:, so
				// input needs an even length. A null input makes Regex.Replace throw; it is logged
				// and null returned.
				macAddr = Regex.Replace(macAddr, "([a-zA-Z0-9][a-zA-Z0-9])", "$1:").ToUpper();
				if(macAddr.Length>1)
					macAddr = macAddr.Substring(0, macAddr.Length - 1);
			}
			catch(Exception excp)
			{
				bugHandler.Log(excp, "CyreZo");
			}
			return macAddr;
		}
		#endregion



		#region Unresolved Functions

		/// <summary>
		/// Function to Connect to given SSIDs
		/// </summary>
		/// <param name="profiles"></param>
		/// <param name="connectedProfile"></param>
		/// <returns></returns>
		public bool Connect(Profile[] profiles,out Profile connectedProfile)
		{
			// Tries the profiles in array order and stops at the first that connects, returning it
			// through connectedProfile; the caller's order is the priority order, and the
			// extension's Priority is only logged.
			bool returnValue	=	false;

			connectedProfile	=	null;
			
			try
			{
				lock(this)
				{
					// Held for the whole loop; because bMultipleProfiles is set next, the
					// single-profile Connect leaves this flag alone, so the worker stays off the
					// driver between attempts.
					this.isCriticalActRunning = true;
				}

				bMultipleProfiles	=	true;
				if (profiles!=null)
				{
					for (int i=0; i<profiles.Length; i++)
					{
						// If the radio is off, or goes off during an attempt, the loop ends and
						// the method reports failure with connectedProfile still null.
						if(!enabled) //If Radio is off.. no need for further operations.
							break;

						// Each profile must be a WLANProfile, and any extension a
						// ProfileExtension1, or the cast in the log line throws and the catch ends
						// the whole attempt.
						if(profiles[i].Extension!=null)
                            bugHandler.Log(LogInfoLevel.Debug, " Trying to connected with SSID(NonBroadcast) :" + ((WLANProfile)profiles[i]).GeneralInformation.SSID + " Priority : " + ((ProfileExtension1)profiles[i].Extension).Priority, "CyreZo");
						else
							bugHandler.Log(LogInfoLevel.Debug, " Trying to connected with SSID(NonBroadcast) :" + ((WLANProfile)profiles[i]).GeneralInformation.SSID + " Priority : ----", "CyreZo");
						// A failed attempt does not call Disconnect because bMultipleProfiles is
						// true; the next Connect starts by disassociating anyway.
						if(this.Connect(profiles[i]))
						{
							returnValue =   true;
                            bugHandler.Log(LogInfoLevel.Debug, " WLAN connected with SSID(NonBroadcast) :" + ((WLANProfile)profiles[i]).GeneralInformation.SSID, "CyreZo");
							connectedProfile = profiles[i];
							break;
						}
						else
                            bugHandler.Log(LogInfoLevel.Debug, " FAIL to connect with SSID(NonBroadcast) :" + ((WLANProfile)profiles[i]).GeneralInformation.SSID, "CyreZo");
						if(returnValue) 
						{
							break;
						}
					}// for
				}// if profiles are not null
			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}
            finally
            {
                // Both flags are reset even after an exception, so a later single-profile Connect
                // manages the critical flag and its own failures again.
                lock (this)
                {
                    isCriticalActRunning = false;
                }
				bMultipleProfiles	=	false;
            }

			return returnValue;
		}//connect - after analysing high priority profile details

		#endregion

		/// <summary>
		/// To get the Current State of the Network
		/// </summary>
		public NetworkStateType ActiveState
		{
			// Direct access to curNetState; a value set here lasts only until the worker, Connect
			// or Disconnect next writes it.
			get { return this.curNetState; }
			set { this.curNetState = value; }
		}

		/// <summary>
		/// To Scan all the available networks
		/// </summary>
		/// <returns></returns>
		public Network[] ScanForNetworks()
		{
			Network[] returnNetworks = null;

			try
			{
				// Uses skipCache false, so the driver's GetAPList rather than GetAPList2; the
				// result also replaces foundNetworks, and null means the scan found nothing or
				// failed.
				getAPList(ref returnNetworks, false);
			}
			catch(Exception exception)
			{
				bugHandler.Log(exception, "CyreZo");
			}
			return returnNetworks;
		}

		#endregion // connect

		//mark: IWirelessNetworkState implementation

		/// <summary>
		/// Reference to the current selected network
		/// </summary>
		public Network Selected
		{
			// Returns currentNetwork as is; the worker, Disconnect and
			// SetHibernateStandByVariables can set it to null at any time, so callers should check
			// for null on each read.
			get { return this.currentNetwork; }
		}


		#region INetworkSelection Implementation

		/// <summary>
		/// To Check Current mode of Network Selection. Whether Manual or Automatic
		/// </summary>
		public NetworkSelectionMode ModeOfSelection
		{
			// Stored only; nothing in this class reads netSelMode, so switching to automatic
			// selection changes nothing here.
			get { return this.netSelMode; }
			set { this.netSelMode = value; }
		}

		/// <summary>
		/// To change the network selection to manual
		/// </summary>
		/// <param name="newNetwork"></param>
		/// <returns></returns>
		public bool SelectNetwork(Network newNetwork)
		{
			// Manual selection is not supported: every call throws NetworkSelectionException with
			// code 10401, and hosts connect through Connect instead.
			throw new NetworkSelectionException(10401,"Not implemented in this plugin.");
		}
		#endregion // network-selection


		#region IRadio Implementation

		/// <summary>
		/// To change the Enabled State (Power On/Off) of Radio
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
			set 
			{
                // Holds the critical flag while switching, so the worker skips its power check and
                // other driver calls until the finally releases it.
                try
                {
                    lock (this)
                    {
                        this.isCriticalActRunning = true;
                    }
                    // true maps to 1 and false to 0 for SetPowerMode.
                    int ON	= 0;

                    if (!value)
                        ON = 0;
                    else if (value)
                        ON = 1;

                    // push it to the driver
                    if (INTEL_CALEXICO.SetPowerMode(ON))
                    {
                        // On success enabled is re-read from the driver rather than taken from
                        // value; on failure it is left unchanged and the worker's next power check
                        // brings it in line.
                        this.enabled = INTEL_CALEXICO.GetPowerMode();
                        bugHandler.Log(LogInfoLevel.Debug, "Current WLAN Radio State is set as " + this.enabled,
                        "CyreZo");
                    }
                    // The 1 s pause comes before the disassociation below on every call, whether
                    // or not SetPowerMode succeeded.
                    System.Threading.Thread.Sleep(1000);
                    // Turning the radio on is followed by WLANDisassociate, so the radio comes up
                    // unassociated; currentNetwork is not touched here.
                    if (ON == 1)
                    {
                        bugHandler.Log(LogInfoLevel.Debug, "Dissociating after radio on");
                        INTEL_CALEXICO.WLANDisassociate();
                    }

                }
                catch (Exception exception)
                {
                    bugHandler.Log(LogInfoLevel.Debug, "Fail to change WLAN radio state.",
                        "CyreZo");
                    bugHandler.Log(exception, "CyreZo");
                }
                finally
                {
                    lock (this)
                    {
                        this.isCriticalActRunning = false;
                    }
                }
			}
		}// Enabled

		#endregion

		#region IRadio2 Implementation

		/// <summary>
		/// To let the core know if the device has power to run or not.
		/// eg wifi card may not have been inserted in a PDA and may be power off state
		/// </summary>
		public bool LANOperational
		{
			get
			{
				return this.lanOperational;
			}
			set
			{
				this.lanOperational = value;
			}
		}

		#endregion // IRadio2 implementation

		#region IProfiles Implementation

		/// <summary>
		/// To import the profiles in the device and return as an array of profiles
		/// </summary>
		/// <returns></returns>
		public Profile[] ImportProfiles()
		{
			// Reads the profiles stored in the driver and converts each into a WLANProfile,
			// largely the reverse of Connect's driver path; conversion stops at the first
			// exception.
			INTEL_WLAN_PROFILE[] objWLanProfile;
			int iTotalProfile;
			int i;

			WLANProfile[] profiles		= null;

			try
			{
				// Two-call pattern: the first GetMurocUserProfiles with a null array only reports
				// how many profiles the driver holds; the array is then sized, every element
				// initialised with InitValues and InitializeWlanProfile, and the second call fills
				// it.
				iTotalProfile				= 0;
				INTEL_CALEXICO.GetMurocUserProfiles(null,ref iTotalProfile);
				objWLanProfile				= new INTEL_WLAN_PROFILE[iTotalProfile];

				for(i=0;i<iTotalProfile;i++)
				{
					objWLanProfile[i]		= new INTEL_WLAN_PROFILE();
					INTEL_WLAN_PROFILE.InitValues(ref objWLanProfile[i]);
					INTEL_CALEXICO.InitializeWlanProfile(ref objWLanProfile[i]);
				}

				// The count written back by this second call sizes the result, so the loop
				// converts as many profiles as the driver reports now.
				INTEL_CALEXICO.GetMurocUserProfiles(objWLanProfile,ref iTotalProfile);
				profiles					= new WLANProfile[iTotalProfile];

				for(i=0;i<iTotalProfile;i++)
				{
					profiles[i]						= new WLANProfile();
					profiles[i].Name				= objWLanProfile[i].szProfileName;
					
					// this profiles are non UTT
					profiles[i].TypeOfVPN = VPNConnectionType.None;
                    // Imported profiles are marked with no VPN and no landing page, and the driver
                    // profile name becomes Name.
                    profiles[i].GeneralInformation.OpenLandingPage = false;

					//Operating Mode

					if(objWLanProfile[i].eOpMode == INTEL_OPMODE.eIbss)
						profiles[i].GeneralInformation.OperatingMode	=	WLANOpMode.Ad_hocMode;
					else
						profiles[i].GeneralInformation.OperatingMode	=	WLANOpMode.AccessPoint;

					//Network Authentication
					profiles[i].GeneralInformation.SSID					=	objWLanProfile[i].szESSID;
					// The reverse of Connect's mapping; unknown driver modes import as Open.
					switch(objWLanProfile[i].eAuthMode)
					{
						case INTEL_AUTHMODE.eOpen:
							profiles[i].SecurityInformation.NetworkAuthentication = WLANAuthMode.Open;
							break;
						case INTEL_AUTHMODE.eShared:
							profiles[i].SecurityInformation.NetworkAuthentication = WLANAuthMode.Shared;
							break;
						case INTEL_AUTHMODE.eRsn :
							profiles[i].SecurityInformation.NetworkAuthentication = WLANAuthMode.RSNA;
							break;
						case INTEL_AUTHMODE.eRsn_Psk:
							profiles[i].SecurityInformation.NetworkAuthentication = WLANAuthMode.RSNA_PSK;
							break;
						case INTEL_AUTHMODE.eWpa:
							profiles[i].SecurityInformation.NetworkAuthentication = WLANAuthMode.WPA;
							break;
						case INTEL_AUTHMODE.eWpa_Psk:
							profiles[i].SecurityInformation.NetworkAuthentication = WLANAuthMode.WPAPSK;
							break;
						default:
							profiles[i].SecurityInformation.NetworkAuthentication = WLANAuthMode.Open;
							break;
					}
					

					// Only the radio-measurement and mixed-cell bits are read back, and
					// CiscoExtensionsEnabled counts as on only when one of them is set; other
					// Cisco bits, apart from CCKM for LEAP below, do not affect it.
					if((objWLanProfile[i].dwCiscoFeatures & INTEL_CONSTANTS.INTEL_CISCO_RADIO_MEASUREMENT) == INTEL_CONSTANTS.INTEL_CISCO_RADIO_MEASUREMENT)
						profiles[i].SecurityInformation.CiscoRadioSupport			=	true;
					else
						profiles[i].SecurityInformation.CiscoRadioSupport			=	false;

					if((objWLanProfile[i].dwCiscoFeatures & INTEL_CONSTANTS.INTEL_CISCO_MIXED_CELL) == INTEL_CONSTANTS.INTEL_CISCO_MIXED_CELL)
						profiles[i].SecurityInformation.CiscoMixedCells				=	true;
					else
						profiles[i].SecurityInformation.CiscoMixedCells				=	false;
												
					if(profiles[i].SecurityInformation.CiscoMixedCells || profiles[i].SecurityInformation.CiscoRadioSupport)
						profiles[i].SecurityInformation.CiscoExtensionsEnabled		=	true;
					else
						profiles[i].SecurityInformation.CiscoExtensionsEnabled		=	false;



					// Both 40-bit algorithms import as Size40bit and both 104-bit ones as
					// Size128bit, so a profile Connect wrote from Size5bit or Size104bit comes
					// back as 40 or 128 bit. Unknown algorithms import as Disable.
					switch(objWLanProfile[i].eAlgorithm)
					{
						case INTEL_ALGORITHM.eCcmp:
							profiles[i].SecurityInformation.DataEncryption = WLANDataEncr.CCMP;
							break;
						case INTEL_ALGORITHM.eCkip40bit:
						case INTEL_ALGORITHM.eCkip104bit:
							profiles[i].SecurityInformation.DataEncryption = WLANDataEncr.WEP_COMP;
							if (objWLanProfile[i].eAlgorithm == INTEL_ALGORITHM.eCkip40bit)
								profiles[i].EncryptionInformation.KeySize = WLANKeySize.Size40bit;
							else if (objWLanProfile[i].eAlgorithm == INTEL_ALGORITHM.eCkip104bit)
								profiles[i].EncryptionInformation.KeySize = WLANKeySize.Size128bit;
							
							break;
						case INTEL_ALGORITHM.eTkip:
							profiles[i].SecurityInformation.DataEncryption = WLANDataEncr.TKIP;
							break;
						case INTEL_ALGORITHM.eWep40bit:
						case INTEL_ALGORITHM.eWep104bit:
							profiles[i].SecurityInformation.DataEncryption = WLANDataEncr.WEP;
							if (objWLanProfile[i].eAlgorithm == INTEL_ALGORITHM.eWep40bit)
								profiles[i].EncryptionInformation.KeySize = WLANKeySize.Size40bit;
							else if (objWLanProfile[i].eAlgorithm == INTEL_ALGORITHM.eWep104bit)
								profiles[i].EncryptionInformation.KeySize = WLANKeySize.Size128bit;
							break;
						case INTEL_ALGORITHM.eNoWep:
							profiles[i].SecurityInformation.DataEncryption = WLANDataEncr.Disable;
							break;
						default:
							profiles[i].SecurityInformation.DataEncryption = WLANDataEncr.Disable;
							break;
					}

					// Key details are read only for encrypted profiles. usKeyID 1 to 4 selects
					// KeyIndex0 to KeyIndex3 and the matching slot, hex for Binary keys and
					// passphrase otherwise, mirroring Connect; any other ID, including the 0
					// Connect writes for an empty key, imports as KeyIndex0 with an empty key.
					// TKIP and CCMP keys come from szPsk.
					if(profiles[i].SecurityInformation.DataEncryption != WLANDataEncr.Disable)
					{
						if(objWLanProfile[i].eUserAlgorithm == INTEL_USER_ALGORITHM.eHexKey)
							profiles[i].EncryptionInformation.KeyType = WLANKeyType.Binary;
						else if(objWLanProfile[i].eUserAlgorithm == INTEL_USER_ALGORITHM.ePassphrase)
							profiles[i].EncryptionInformation.KeyType = WLANKeyType.ASCII;

						if( profiles[i].SecurityInformation.DataEncryption == WLANDataEncr.WEP ||
							profiles[i].SecurityInformation.DataEncryption == WLANDataEncr.WEP_COMP)
						{
							if (objWLanProfile[i].usKeyID == 1)
							{
								profiles[i].EncryptionInformation.KeyIndex = WLANKeyIndex.KeyIndex0;

								if(profiles[i].EncryptionInformation.KeyType == WLANKeyType.Binary)
									profiles[i].EncryptionInformation.Key = objWLanProfile[i].szWep1;
								else
									profiles[i].EncryptionInformation.Key = objWLanProfile[i].szPassphrase1;
							}
							else if (objWLanProfile[i].usKeyID == 2)
							{
								profiles[i].EncryptionInformation.KeyIndex = WLANKeyIndex.KeyIndex1;
								if(profiles[i].EncryptionInformation.KeyType == WLANKeyType.Binary)
									profiles[i].EncryptionInformation.Key = objWLanProfile[i].szWep2;
								else
									profiles[i].EncryptionInformation.Key = objWLanProfile[i].szPassphrase2;
							}
							else if (objWLanProfile[i].usKeyID == 3)
							{
								profiles[i].EncryptionInformation.KeyIndex = WLANKeyIndex.KeyIndex2;
								if(profiles[i].EncryptionInformation.KeyType == WLANKeyType.Binary)
									profiles[i].EncryptionInformation.Key = objWLanProfile[i].szWep3;
								else
									profiles[i].EncryptionInformation.Key = objWLanProfile[i].szPassphrase3;
							}
							else if (objWLanProfile[i].usKeyID == 4)
							{
								profiles[i].EncryptionInformation.KeyIndex = WLANKeyIndex.KeyIndex3;
								if(profiles[i].EncryptionInformation.KeyType == WLANKeyType.Binary)
									profiles[i].EncryptionInformation.Key = objWLanProfile[i].szWep4;
								else
									profiles[i].EncryptionInformation.Key = objWLanProfile[i].szPassphrase4;
							}
							else
							{
								profiles[i].EncryptionInformation.KeyIndex =	WLANKeyIndex.KeyIndex0;
								profiles[i].EncryptionInformation.Key		=	"";
							}
						}
						else // manual mode for 104 bit ccmp
						{
							
							profiles[i].EncryptionInformation.Key = objWLanProfile[i].szPsk;
						}
					}

					//802.1x settings

					profiles[i].SecurityInformation.Is8021xEnabled		=	objWLanProfile[i].bDot1xEnabled;
					// The details object is created to match the driver's 802.1X algorithm before
					// its common fields are filled; the credential default maps back to credStore,
					// the mode under which user name, password and domain are copied for LEAP,
					// MD5, PEAP, TLS and TTLS.
					if(profiles[i].SecurityInformation.Is8021xEnabled)
					{
						//Assigning authentication algorithm details
						switch(objWLanProfile[i].sDot1xAlgorithm)
						{
							case INTEL_AUTH_ALG.eEapFast:
								profiles[i].SecurityInformation.AuthenticationDetails = new WLANAuthenticationEAPFAST();
								break;
							case INTEL_AUTH_ALG.eEapSim:
								profiles[i].SecurityInformation.AuthenticationDetails = new WLANAuthenticationEAPSIM();
								break;
							case INTEL_AUTH_ALG.eLeap:
								profiles[i].SecurityInformation.AuthenticationDetails = new WLANAuthenticationLEAP();
								break;
							case INTEL_AUTH_ALG.eMd5:
								profiles[i].SecurityInformation.AuthenticationDetails = new WLANAuthenticationMD5();
								break;
							case INTEL_AUTH_ALG.ePeap:
								profiles[i].SecurityInformation.AuthenticationDetails = new WLANAuthenticationPEAP();
								break;
							case INTEL_AUTH_ALG.eTls:
								profiles[i].SecurityInformation.AuthenticationDetails = new WLANAuthenticationTLS();
								break;
							case INTEL_AUTH_ALG.eTtls:
								profiles[i].SecurityInformation.AuthenticationDetails = new WLANAuthenticationTTLS();
								break;
						}// dot1.x algorithm

						//Assigning Credential Mode
						switch(objWLanProfile[i].eDot1xCredMode)
						{
							case INTEL_DOT1X_CREDENTIAL_MODE.eCredPrompt:
								profiles[i].SecurityInformation.AuthenticationDetails.CredentialsMode	=	Dot1XCredMode.credPrompt;
								break;
							case INTEL_DOT1X_CREDENTIAL_MODE.eCredSSO:
								profiles[i].SecurityInformation.AuthenticationDetails.CredentialsMode	=	Dot1XCredMode.credSSO;
								break;
							default:
								profiles[i].SecurityInformation.AuthenticationDetails.CredentialsMode	=	Dot1XCredMode.credStore;
								break;
						}

						//Assigning Challenge mode
						switch(objWLanProfile[i].eDot1xChallengeType)
						{
							case INTEL_DOT1X_CHALLENGE_TYPE.eChallengeImport :
								profiles[i].SecurityInformation.AuthenticationDetails.ChallengeType	=	Dot1XChallengeType.chlImport;
								break;
							case INTEL_DOT1X_CHALLENGE_TYPE.eChallengeReenter:
								profiles[i].SecurityInformation.AuthenticationDetails.ChallengeType	=	Dot1XChallengeType.chlReenter;
								break;
							default:
								profiles[i].SecurityInformation.AuthenticationDetails.ChallengeType	=	Dot1XChallengeType.chlNone;
								break;
						}
						//Assignning password Mode
						switch(objWLanProfile[i].eDot1xPasswordMode)
						{
							case INTEL_DOT1X_PASSWORD_MODE.ePasswordGsm:
								profiles[i].SecurityInformation.AuthenticationDetails.PasswordMode	=	Dot1XPasswdMode.pwdGSM;
								break;
							case INTEL_DOT1X_PASSWORD_MODE.ePasswordOTP:
								profiles[i].SecurityInformation.AuthenticationDetails.PasswordMode	=	Dot1XPasswdMode.pwdOTP;
								break;
							case INTEL_DOT1X_PASSWORD_MODE.ePasswordPin:
								profiles[i].SecurityInformation.AuthenticationDetails.PasswordMode	=	Dot1XPasswdMode.pwdPIN;
								break;
							case INTEL_DOT1X_PASSWORD_MODE.ePasswordSim:
								profiles[i].SecurityInformation.AuthenticationDetails.PasswordMode	=	Dot1XPasswdMode.pwdSIM;
								break;
							case INTEL_DOT1X_PASSWORD_MODE.ePasswordSmartCard :
								profiles[i].SecurityInformation.AuthenticationDetails.PasswordMode	=	Dot1XPasswdMode.pwdSmartCard;
								break;
							default:
								profiles[i].SecurityInformation.AuthenticationDetails.PasswordMode	=	Dot1XPasswdMode.pwdStatic;
								break;
						}

						switch(objWLanProfile[i].sDot1xAlgorithm)
						{
							case INTEL_AUTH_ALG.eEapFast:
								profiles[i].SecurityInformation.AuthenticationType			=	WLANAuthType.EAPFAST;
								break;
							case INTEL_AUTH_ALG.eEapSim:
								profiles[i].SecurityInformation.AuthenticationType			=	WLANAuthType.EAPSIM;
								((WLANAuthenticationEAPSIM)profiles[i].SecurityInformation.AuthenticationDetails).UserIdentity	=		 objWLanProfile[i].szDot1xUsername;
								break;
							case INTEL_AUTH_ALG.eLeap:
								profiles[i].SecurityInformation.AuthenticationType			=	WLANAuthType.LEAP;
								if(profiles[i].SecurityInformation.AuthenticationDetails.CredentialsMode == Dot1XCredMode.credStore)
								{
									((WLANAuthenticationLEAP)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.UserName =  objWLanProfile[i].szDot1xUsername ;
									((WLANAuthenticationLEAP)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Password =  objWLanProfile[i].szDot1xPassword ;
									((WLANAuthenticationLEAP)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Domain	 =  objWLanProfile[i].szDomain  ;
								}

								// The CCKM flag is the one that Connect sets for LEAP.
								if((objWLanProfile[i].dwCiscoFeatures & INTEL_CONSTANTS.INTEL_CISCO_CCKM) == INTEL_CONSTANTS.INTEL_CISCO_CCKM)
									((WLANAuthenticationLEAP)profiles[i].SecurityInformation.AuthenticationDetails).AllowCCKM			=	true;
								break;
							case INTEL_AUTH_ALG.eMd5:
								profiles[i].SecurityInformation.AuthenticationType							=	WLANAuthType.MD5;
								if(profiles[i].SecurityInformation.AuthenticationDetails.CredentialsMode == Dot1XCredMode.credStore)
								{
									((WLANAuthenticationMD5)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.UserName  = objWLanProfile[i].szDot1xUsername;
									((WLANAuthenticationMD5)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Password  = objWLanProfile[i].szDot1xPassword;
									((WLANAuthenticationMD5)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Domain	 = objWLanProfile[i].szDomain;
								}
								break;
							case INTEL_AUTH_ALG.ePeap:
								profiles[i].SecurityInformation.AuthenticationType							=	WLANAuthType.PEAP;
								switch(objWLanProfile[i].sDot1xTunAlgorithm)
								{
									case INTEL_AUTH_TUN_ALG.eChapTun:
										((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	=	Dot1xTunnelProtocol.ChapTunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eGtcTun:
										((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	=	Dot1xTunnelProtocol.GTCTunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eMd5Tun:
										((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	=	Dot1xTunnelProtocol.MD5Tunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eMsChapTun:
										((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	=	Dot1xTunnelProtocol.MsChapTunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eMsChapV2Tun:
										((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	= Dot1xTunnelProtocol.MsChapV2Tunnel;
										break;
									case INTEL_AUTH_TUN_ALG.ePapTun:
										((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	= Dot1xTunnelProtocol.PapTunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eTlsTun:
										((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	= Dot1xTunnelProtocol.TLSTunnel;
										break;
									default:
										((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	= Dot1xTunnelProtocol.UnKnown;
										break;
								}
								if(profiles[i].SecurityInformation.AuthenticationDetails.CredentialsMode == Dot1XCredMode.credStore)
								{
									((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.UserName	= objWLanProfile[i].szDot1xUsername;
									((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Password	= objWLanProfile[i].szDot1xPassword;
									((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Domain		= objWLanProfile[i].szDomain;
								}

								((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).RoamingUser						= objWLanProfile[i].szDot1xRoamingUsername;
								((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).IntermediateCertsAllowed		= objWLanProfile[i].bDot1xIntermCertAllowed;
								((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).SubDomainAllowed				= objWLanProfile[i].bDot1xSubDomainAllowed;
								((WLANAuthenticationPEAP)profiles[i].SecurityInformation.AuthenticationDetails).Dot1xServerName					= objWLanProfile[i].szDot1xServerName;
								break;
							case INTEL_AUTH_ALG.eTls:
								profiles[i].SecurityInformation.AuthenticationType			=	WLANAuthType.TLS;
								if(profiles[i].SecurityInformation.AuthenticationDetails.CredentialsMode == Dot1XCredMode.credStore)
								{
									((WLANAuthenticationTLS)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.UserName	= objWLanProfile[i].szDot1xUsername;
									((WLANAuthenticationTLS)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Password	= objWLanProfile[i].szDot1xPassword;
									((WLANAuthenticationTLS)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Domain		= objWLanProfile[i].szDomain;
								}
								((WLANAuthenticationTLS)profiles[i].SecurityInformation.AuthenticationDetails).IntermediateCertsAllowed		= objWLanProfile[i].bDot1xIntermCertAllowed;
								((WLANAuthenticationTLS)profiles[i].SecurityInformation.AuthenticationDetails).SubDomainAllowed				= objWLanProfile[i].bDot1xSubDomainAllowed;
								((WLANAuthenticationTLS)profiles[i].SecurityInformation.AuthenticationDetails).Dot1xServerName					= objWLanProfile[i].szDot1xServerName;
								break;
							case INTEL_AUTH_ALG.eTtls:
								profiles[i].SecurityInformation.AuthenticationType							=	WLANAuthType.TTLS;
								switch(objWLanProfile[i].sDot1xTunAlgorithm)
								{
									case INTEL_AUTH_TUN_ALG.eChapTun:
										((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	=	Dot1xTunnelProtocol.ChapTunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eGtcTun:
										((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	=	Dot1xTunnelProtocol.GTCTunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eMd5Tun:
										((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	=	Dot1xTunnelProtocol.MD5Tunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eMsChapTun:
										((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	=	Dot1xTunnelProtocol.MsChapTunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eMsChapV2Tun:
										((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	= Dot1xTunnelProtocol.MsChapV2Tunnel;
										break;
									case INTEL_AUTH_TUN_ALG.ePapTun:
										((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	= Dot1xTunnelProtocol.PapTunnel;
										break;
									case INTEL_AUTH_TUN_ALG.eTlsTun:
										((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	= Dot1xTunnelProtocol.TLSTunnel;
										break;
									default:
										((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).TunnelAuthentication	= Dot1xTunnelProtocol.UnKnown;
										break;
								}
								if(profiles[i].SecurityInformation.AuthenticationDetails.CredentialsMode == Dot1XCredMode.credStore)
								{
									((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.UserName	= objWLanProfile[i].szDot1xUsername;
									((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Password	= objWLanProfile[i].szDot1xPassword;
									((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).UserCredentials.Domain		= objWLanProfile[i].szDomain;
								}

								((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).RoamingUser						= objWLanProfile[i].szDot1xRoamingUsername;
								((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).IntermediateCertsAllowed		= objWLanProfile[i].bDot1xIntermCertAllowed;
								((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).SubDomainAllowed				= objWLanProfile[i].bDot1xSubDomainAllowed;
								((WLANAuthenticationTTLS)profiles[i].SecurityInformation.AuthenticationDetails).Dot1xServerName					= objWLanProfile[i].szDot1xServerName; 
								break;
							// Any other algorithm, including the eNoAuth that Connect writes for
							// Manual, imports as Manual.
							default:
								profiles[i].SecurityInformation.AuthenticationType			=	WLANAuthType.Manual;
								break;
						}
					}

					//ip settings
					profiles[i].GeneralInformation.TCPIPInformation.IPInformation.DHCPEnabled					=	objWLanProfile[i].bDhcpEnabled;
					// TCP/IP and DNS settings are copied straight from the driver profile; Connect
					// sets none of these fields when it writes a profile.
					profiles[i].GeneralInformation.TCPIPInformation.IPInformation.DefaultGateway				=	objWLanProfile[i].szGatewayIp;
					profiles[i].GeneralInformation.TCPIPInformation.IPInformation.IPAddress						=	objWLanProfile[i].szStaticIp;
					profiles[i].GeneralInformation.TCPIPInformation.IPInformation.SubnetMask					=	objWLanProfile[i].szSubnetMask;
					profiles[i].GeneralInformation.TCPIPInformation.DNSInformation.AutoDNSEnabled				=	objWLanProfile[i].bAutoDnsEnabled;
					profiles[i].GeneralInformation.TCPIPInformation.DNSInformation.PrimaryDNSServer				=	objWLanProfile[i].szPrimaryDns;
					profiles[i].GeneralInformation.TCPIPInformation.DNSInformation.SecondaryDNSServer			=	objWLanProfile[i].szSecondaryDns;
				}
			}
			catch(Exception exception)
			{
				// Any exception is logged and the profiles built so far are returned: null if the
				// failure came before the result array was allocated, otherwise an array whose
				// later slots stay null.
				bugHandler.Log(exception, "CyreZo");
			}
			return profiles;
		}// importProfiles

		#endregion // profiles

        #region IHibernationStandBy Implementation

        /// <summary>
        /// Plain flag the host sets; the worker clears it when it uses it to skip one disconnect on
        /// a quality drop.
        /// </summary>
        public bool IsCallFromHibernate
        {
            set { isHibernate = value; }
            get { return isHibernate; }
        }

        /// <summary>
        /// Forgets the connection without any driver call or event: network, profile, MAC and phase
        /// flags are cleared, connected becomes false and curNetState Unavailable, so the worker
        /// finds no current network and goes back to auto-scanning. WZCSVC is stopped in finally on
        /// every outcome, with its own exception logged separately; the result is true unless an
        /// exception occurred.
        /// </summary>
        public bool SetHibernateStandByVariables()
        {
            bool returnValue = false;
            try
            {
				    lock (this)
                {
                    this.isCriticalActRunning = true;
                }
                bugHandler.Log(LogInfoLevel.Info, "Setting Hibernation Variables", "CyreZo");

                this.curNetState = NetworkStateType.Unavailable;

                currentNetwork = null;
                this.m_ConnectedProfile = null;
                m_ConnectedMAC = "";

                returnValue = true;
                connected = false;
               
                lock (this)
                {
				    isCurrentConnecting = false;
				    isCurrentConnected = false;
                }
            }
            catch (Exception e)
            {
                returnValue = false;
                bugHandler.Log(e, "CyreZo");
            }
            finally
            {
                lock (this)
                {
				    isCriticalActRunning = false;
				    isCurrentConnected = false;
                }

                try
                {

                    ZeroConfigSettings.StopService("WZCSVC");
                }
                catch (Exception ee)
                {
                    bugHandler.Log(ee, "CyreZo");
                }
            }

            return returnValue;
        }

        #endregion

    }// MurocPlugin

}// namespace
