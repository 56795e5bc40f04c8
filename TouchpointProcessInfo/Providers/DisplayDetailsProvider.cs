/*
 * Collects details of the attached monitors through DisplayService and keeps them for
 * serialization. Run fetches a list of MonitorModel objects, converts each into a
 * DisplayDetailsData and appends it to a list held on the instance. Save then writes that list
 * with Utils.Save, so Save must follow Run to write anything. Conversion copies fields one by one,
 * substitutes defaults for a missing serial number and missing EDID bytes, and reads optional
 * values from the monitor's AdditionalValues dictionary. Errors are logged through
 * ProcInfoLogHelper and become either an HResult return code or a skipped entry.
 */
using IXVEVO.Displays.DisplayHandler;
using IXVEVO.Displays.DisplayHandler.Model;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TouchpointProcessInfo.Interfaces;

namespace TouchpointProcessInfo.Providers
{
    /// <summary>
    /// Also implements the process filter interface, but its process hooks add nothing to the
    /// collected list; data comes only from DisplayService in Run.
    /// </summary>
    class DisplayDetailsProvider : IProcessInfoProvider, IFilterProcessInfo<DisplayDetailsData>
    {
        /// <summary>
        /// Accumulates across calls, so running Run twice on one instance appends the monitors
        /// again and produces duplicates.
        /// </summary>
        List<DisplayDetailsData> displaydetailsDataList = new List<DisplayDetailsData>();
        /// <summary>
        /// Context attributes are accepted and ignored by this provider.
        /// </summary>
        public void AddAttribute(string key, object value)
        {
            
        }

        public int Run(ISettings settings)
        {
            List<MonitorModel> displayInfos;
            try
            {
                var displayService = new DisplayService();
                // .Result blocks until the asynchronous query finishes. A failure there arrives
                // wrapped in an AggregateException, whose HResult becomes the return code.
                displayInfos = displayService.GetDisplayDetails().Result;
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                // A nonzero HResult signals failure to the caller. The 0 at the end means success
                // even if some monitors were skipped.
                return ex.HResult;
            }

            try
            {
                // A null list from the service throws here and is reported through the catch
                // below. A monitor whose conversion returned null is left out, so the result can
                // be shorter than displayInfos.
                foreach (var item in displayInfos)
                {
                    var displayDetails = TryConvertModelToDataClass(item);
                    if (displayDetails != null)
                    {
                        displaydetailsDataList.Add(displayDetails);
                    }
                }
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                return ex.HResult;
            }

            return 0;
        }

        public void Save(string filePath)
        {
            try
            {
                // Writes whatever was collected, which is an empty list if Run failed or found
                // nothing. Write errors are logged, not rethrown.
                Utils.Save(filePath, displaydetailsDataList);
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
            }
        }
        /// <summary>
        /// Builds one DisplayDetailsData per monitor. It returns null only when the outer block
        /// throws; a failure while reading the additional values still returns the entry, with
        /// those fields left at their defaults.
        /// </summary>
        private DisplayDetailsData TryConvertModelToDataClass(MonitorModel monitor)
        {
            try
            {
                var displayDetails = new DisplayDetailsData();
                // Every converted monitor is marked "detected" and stamped with the local time of
                // conversion, not of the query.
                displayDetails.Detected = "detected";
                displayDetails.DateTime = DateTime.Now;
                displayDetails.Uid = monitor.Uid;
                // A missing serial number becomes "0", so the field is never null.
                displayDetails.SerialNumber = monitor.SerialNumber ?? "0";
                displayDetails.ModelName = monitor.ModelName;
                displayDetails.MonitorType = monitor.MonitorType.ToString();
                displayDetails.CapabilityString = monitor.CapabilityString;
                displayDetails.Manufacturer = monitor.Manufacturer;
                displayDetails.YearOfManufacture = monitor.YearOfManufacture;
                displayDetails.DeviceName = monitor.DeviceName;
                displayDetails.UserFriendlyName = monitor.UserFriendlyName;
                // EDID bytes are stored as Base64 text. A null block becomes an empty array, which
                // gives an empty string instead of an exception.
                displayDetails.EdidBlock = Convert.ToBase64String(monitor.EdidBlock ?? new byte[] { });
                displayDetails.ActiveStatus = monitor.ActiveStatus;
                displayDetails.MonitorConnectionState = monitor.MonitorConnectionState.ToString();
                // Orientation is saved as the enum's integer value, while the monitor type and
                // connection state are saved as names.
                displayDetails.DisplayOrientation = (int)monitor.DisplayOrientation;
                displayDetails.WidthMM = monitor.WidthMM;
                displayDetails.HeightMM = monitor.HeightMM;
                displayDetails.AspectRatio = monitor.AspectRatio;
                displayDetails.ScreenSize = monitor.ScreenSize;
                displayDetails.PowerManagement = monitor.PowerManagement;
                displayDetails.IsLegacy = monitor.IsLegacy;
                displayDetails.IsDdcWorking = monitor.IsDdcWorking;
                displayDetails.CurrrentResolution = monitor.CurrrentResolution;
                // The monitor's current frequency is stored under RefreshRate.
                displayDetails.RefreshRate = monitor.CurrentFrequency;
                displayDetails.MaximumResolution = monitor.MaximumResolution;
                displayDetails.MaximumFrequency = monitor.MaximumFrequency;
                // A separate try so that a failure in any additional value keeps the main fields
                // already copied.
                try
                {
                    var additionalValues = monitor.AdditionalValues;
                    displayDetails.Brightness = GetAdditionalValue<int>(additionalValues, IXVEVO.Displays.DisplayHandler.Enumerator.CommandID.Brightness);
                    displayDetails.InputSource = GetAdditionalValue<string>(additionalValues, IXVEVO.Displays.DisplayHandler.Enumerator.CommandID.InputSource);
                    displayDetails.BacklightHours = GetAdditionalValue<int>(additionalValues, IXVEVO.Displays.DisplayHandler.Enumerator.CommandID.BacklightHours);
                    displayDetails.ColorGamut = GetAdditionalValue<string>(additionalValues, IXVEVO.Displays.DisplayHandler.Enumerator.CommandID.ColorGamut);
                    displayDetails.ColorPreset = GetAdditionalValue<string>(additionalValues, IXVEVO.Displays.DisplayHandler.Enumerator.CommandID.SelectColorPreset);
                    displayDetails.ViewingModes = GetAdditionalValue<string>(additionalValues, IXVEVO.Displays.DisplayHandler.Enumerator.CommandID.ViewingModes);
                    displayDetails.NonLegacyViewingModes = GetAdditionalValue<string>(additionalValues, IXVEVO.Displays.DisplayHandler.Enumerator.CommandID.NonLegacyViewingModes);
                    displayDetails.PowerUsage = GetAdditionalValue<string>(additionalValues, IXVEVO.Displays.DisplayHandler.Enumerator.CommandID.PowerConceptionValue);
                }
                catch (Exception ex)
                {
                    ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                }
                return displayDetails;
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                return null;
            }
        }
        /// <summary>
        /// Looks up one command's value and casts it to T. An absent key gives default(T), e.g. 0
        /// for Brightness. A boxed value of another type, such as a long for an int, makes the cast
        /// throw; that is logged here and also gives default(T). A null dictionary takes the same
        /// path.
        /// </summary>
        private static T GetAdditionalValue<T>(Dictionary<IXVEVO.Displays.DisplayHandler.Enumerator.CommandID, object> additionalValues, IXVEVO.Displays.DisplayHandler.Enumerator.CommandID command)
        {
            try
            {
                object value;
                return additionalValues.TryGetValue(command, out value) ? (T)value : default(T);
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
                return default(T);
            }
        }
        /// <summary>
        /// Accepts only processes in an interactive session (SessionId not 0) that own a main
        /// window. A process that has exited or denies access throws, which is logged and treated
        /// as not allowed.
        /// </summary>
        public bool IsAllowed(Process p)
        {
            try
            {
                if (p.SessionId == 0 || p.MainWindowHandle == IntPtr.Zero)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ProcInfoLogHelper.LogExceptionDetails(ex, LogType.ERROR);
            }

            return false;
        }

        /// <summary>
        /// Returns null for every process, so this provider gives no per-process item.
        /// </summary>
        public DisplayDetailsData GetItemInstance(Process p)
        {
            return null;
        }
    }
}
