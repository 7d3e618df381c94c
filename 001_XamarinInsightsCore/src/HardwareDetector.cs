/*
 * Reads device facts on demand from UIKit, Foundation, CoreTelephony and sysctl, and shapes them
 * into the analytics data types. Every property is recomputed on each read and nothing is cached,
 * so callers get the screen, orientation, battery, storage and network state at the moment of the
 * call. DeviceInfoData bundles fixed identity fields, and DeviceState bundles the three screen
 * values into one snapshot.
 */
using System;
using CoreGraphics;
using CoreTelephony;
using Foundation;
using UIKit;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
    static class HardwareDetector
    {
        const string hardwareProperty = "hw.machine";

        //Object Enumeration by type and device info
        public static DeviceInfoData DeviceInfoData {
            get {
                // The platform name becomes the category of every entry except the first, which is
                // always filed under "Internal".
                var platStr = InternalInsights.Platform.ToString ();
                return new DeviceInfoData {
                    Data = new [] {
                        new DeviceInfoObject {
                            Category = "Internal",
                            Info     = "Field",
                            Name     = "Tenja",
                            Value    = 1D
                        },
                        new DeviceInfoObject {
                            Category = platStr,
                            Info     = "Field",
                            Name     = "Name",
                            Value    = UIDevice.CurrentDevice.Name
                        },
                        new DeviceInfoObject {
                            Category = platStr,
                            Info     = "Field",
                            Name     = "Model",
                            Value    = Model
                        },
                        new DeviceInfoObject {
                            Category = platStr,
                            Info     = "Field",
                            Name     = "Manufactorer",
                            Value    = "Apple"
                        },
                        new DeviceInfoObject {
                            Category = platStr,
                            Info     = "Field",
                            Name     = "Base OS",
                            Value    = File.ReadFileContents ("/etc/prelease_version", "[unknown]")
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Uses the two-call sysctl pattern: the first call passes no buffer and only learns the
        /// required size, and the second call fills a buffer of that size.
        /// </summary>
        public static string Model {
            get {
                nint size = 0;
                try {
                    SysCtl.sysctlbyname (hardwareProperty, IntPtr.Zero, ref size, IntPtr.Zero, 0);
                } catch (DllNotFoundException) {
                    // Off the device the system library is absent and the model is not known.
                    return "unknown";
                }

                // If the size query reports nothing, an empty string is returned and no memory is
                // allocated.
                if (size <= 0) {
                    return string.Empty;
                }

                IntPtr hardwareStr = System.Runtime.InteropServices.Marshal.AllocHGlobal (size);
                SysCtl.sysctlbyname (hardwareProperty, hardwareStr, ref size, IntPtr.Zero, 0);
                // The string is copied out of unmanaged memory before the buffer is freed on the
                // next line; freeing first would read released memory.
                string hardware = System.Runtime.InteropServices.Marshal.PtrToStringAnsi (hardwareStr);
                System.Runtime.InteropServices.Marshal.FreeHGlobal (hardwareStr);

                // The simulator reports a desktop architecture, so "i386" or "x86_64" becomes
                // "Simulator", while a real device's hardware identifier is returned unchanged.
                return (hardware == "i386" || hardware == "x86_64")
                    ? "Simulator"
                    : hardware;
            }
        }

        /// <summary>
        /// We don't dynamically alter the DeviceState
        /// To aide in that we only utilize these values in this method
        /// </summary>
        public static DeviceState DeviceState {
            get {
                return new DeviceState {
                    Resolution   = Resolution,
                    PhysicalSize = PhysicalSize,
                    Orientation  = Orientation
                };
            }
        }

        /// <summary>
        /// Pixel size is points times scale, for example 375 by 667 points at scale 2 gives 750 by
        /// 1334; the uint cast drops any fraction.
        /// </summary>
        public static DeviceResolution Resolution {
            get {
                return new DeviceResolution {
                    Height = (uint) (UIScreen.MainScreen.Bounds.Height * UIScreen.MainScreen.Scale),
                    Width  = (uint) (UIScreen.MainScreen.Bounds.Width * UIScreen.MainScreen.Scale)
                };
            }
        }

        /// <summary>
        /// Unlike Resolution, this reports the screen in points with no scale applied, even though
        /// it uses the same type.
        /// </summary>
        public static DeviceResolution PhysicalSize {
            get {
                return new DeviceResolution {
                    Height = (uint) (UIScreen.MainScreen.Bounds.Height),
                    Width  = (uint) (UIScreen.MainScreen.Bounds.Width)
                };
            }
        }

        /// <summary>
        /// Only the two landscape values give "Landscape"; face up, face down, unknown and both
        /// portrait values all give "Portrait".
        /// </summary>
        public static string Orientation {
            get { return (UIDevice.CurrentDevice.Orientation == UIDeviceOrientation.LandscapeLeft
                          || UIDevice.CurrentDevice.Orientation == UIDeviceOrientation.LandscapeRight)
                         ? "Landscape"
                         : "Portrait"; 
            }
        }

        public static long FreeSpace {
            get {
                // Free space is read for the file system that holds the app bundle.
                return (long) NSFileManager.DefaultManager.GetFileSystemAttributes (NSBundle.MainBundle.BundlePath).FreeSize;
            }
        }

        public static string NetworkState => FuzzyNetworkState.ToString ();

        /// <summary>
        /// The checks run in order: unreachable means Offline, then WiFi wins over cellular.
        /// Missing or placeholder carrier fields give Mobile2GOr3G rather than Offline, and only an
        /// LTE radio gives Mobile4G.
        /// </summary>
        public static FuzzyNetworkState FuzzyNetworkState {
            get {
                // No connection
                if (!AppDelegate.Reachability.RemoteHostStatus ()) {
                    return FuzzyNetworkState.Offline;
                }

                // WiFi connection
                if (AppDelegate.Reachability.IsReachableViaWiFiNetwork ()) {
                    return FuzzyNetworkState.WiFi;
                }

                var netInfo = new CTTelephonyNetworkInfo ();

                // Invalid Carrier Type
                if (netInfo.SubscriberCellularProvider == null 
                    || netInfo.SubscriberCellularProvider.CarrierName == "--" 
                    || netInfo.SubscriberCellularProvider.IsoCountryCode == null 
                    || netInfo.SubscriberCellularProvider.MobileCountryCode == null 
                    || netInfo.SubscriberCellularProvider.MobileNetworkCode == null) {
                    return FuzzyNetworkState.Mobile2GOr3G;
                }

                if (netInfo.CurrentRadioAccessTechnology == CTRadioAccessTechnology.LTE) {
                    return FuzzyNetworkState.Mobile4G;
                }

                return FuzzyNetworkState.Mobile2GOr3G;
            }
        }

        public static long MemoryUse {
            get {
                // Subtracts TotalMemory from the device's physical memory; for example,
                // 2,000,000,000 minus 300,000,000 gives 1,700,000,000.
                return (long) NSProcessInfo.ProcessInfo.PhysicalMemory - TotalMemory;
            }
        }

        public static long TotalMemory {
            get {
                return MemoryHelper.GetTotalMemoryUsed ();
            }
        }

        public static string CellularProvider {
            get {
                var netInfo = new CTTelephonyNetworkInfo ();
                // A missing provider gives null through the null-conditional, and both null and
                // the "--" placeholder become "No Carrier".
                string carrierName = netInfo.SubscriberCellularProvider?.CarrierName;

                if (carrierName == null || carrierName == "--") {
                    carrierName = "No Carrier";
                }

                return carrierName;
            }
        }

        // UIDevice systemVersion will not include build number
        // so we use the NSProcessInfo version string, since it will include build number
        public static string Version => NSProcessInfo.ProcessInfo.OperatingSystemVersionString;

        /// <summary>
        /// Checks for a file first and then for the URL scheme; any exception is reported through
        /// the platform's internal-exception channel, and false is returned.
        /// </summary>
        public static bool IsJailBroken {
            get {
                try {
                    // Some Apps have this file for integration with Cydia, we check on it first
                    if (NSFileManager.DefaultManager.FileExists (JailBreakCheck.CydiaApp)) {
                        return true;
                    }

                    // A lot of Jailbroken Apps have been using openURL, so if it starts working all of a sudden
                    // It's likely intentionally been modified
                    return UIApplication.SharedApplication.CanOpenUrl (new NSUrl (JailBreakCheck.CydiaDir));
                } catch (Exception ex) {
                    InternalInsights.Platform.EmitInternalException (ex);
                }

                return false;
            }
        }

        public static float BatteryLevel {
            get {
                // UIKit reports battery values only while monitoring is enabled, so it is switched
                // on at every read; the level ranges from 0.0 to 1.0, or -1 when it is unknown.
                UIDevice.CurrentDevice.BatteryMonitoringEnabled = true;
                return UIDevice.CurrentDevice.BatteryLevel;
            }
        }

        public static bool IsCharging {
            get {
                UIDevice.CurrentDevice.BatteryMonitoringEnabled = true;
                // A full battery counts as charging, so a plugged-in device at 100 percent reports
                // true.
                return (UIDevice.CurrentDevice.BatteryState == UIDeviceBatteryState.Charging || UIDevice.CurrentDevice.BatteryState == UIDeviceBatteryState.Full);
            }
        }
    }
}
