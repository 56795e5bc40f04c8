/*
 * Connects one vendor-defined Windows custom sensor to an event callback.
 * LanletraEnableVirtualCustom builds a DeviceWatcher for the sensor's type ID, and
 * OnVirtualCustomSensorAdded opens the arriving device into the static clVirtualCustom. Once that
 * field is set, the enable call asks for a 16 ms report interval and subscribes
 * OnVirtualCustomSensorReadingChanged. Each reading is copied property by property into a stack
 * ASL_VirtualCustomData, which is passed by pointer to LanletraSensorSupportFunc.cbFunOnEvent.
 * LanletraDisableVirtualCustom removes the subscriptions, stops the watcher and clears the sensor.
 * All state is static, so the class holds at most one sensor at a time, and Enable has to run
 * before Disable.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors.Custom;

namespace DalveMex;

/// <summary>
/// Every member is static, and the fields below are the only state shared by the watcher handlers,
/// the reading handler and the enable and disable entry points.
/// </summary>
internal class LanletraSensorVirtualCustom
{
    /// <summary>
    /// Set by the Added handler; null means the sensor has not arrived, the watcher stopped, or
    /// Disable cleared it. Enable tests it to avoid building a second watcher, and the reading
    /// handler tests it so that readings arriving after Disable send nothing.
    /// </summary>
    private static CustomSensor clVirtualCustom = null;
    /// <summary>
    /// Replaced each time Enable runs with clVirtualCustom null; Disable dereferences it without a
    /// null check.
    /// </summary>
    private static DeviceWatcher watcherVirtualCustom;
    /// <summary>
    /// Selector from CustomSensor.GetDeviceSelector, used only as the argument to CreateWatcher.
    /// </summary>
    private static string strVirtualCustomSelector;
    /// <summary>
    /// Vendor-defined type ID that restricts the watcher to custom sensors of this one type.
    /// </summary>
    private static Guid sGUIDVirtualCustomDeviceVendorDefinedTypeID = new Guid(
        0xE048133Bu,
        0xB046,
        0x48F6,
        0xAE,
        0x62,
        0xBD,
        0x6D,
        0xBE,
        0xD9,
        0xC3,
        0x00
    );
    /// <summary>
    /// Serializes reading callbacks so that two ReadingChanged events cannot fill the payload and
    /// call cbFunOnEvent at the same time; Enable and Disable do not take this lock.
    /// </summary>
    private static object syncLock = new object();

    /// <summary>
    /// Watcher Stopped handler: drops the sensor reference so that the next Enable builds a new
    /// watcher. Disable removes this handler before it calls Stop, so a stop requested by Disable
    /// never reaches it.
    /// </summary>
    public static void OnVirtualCustomSensorStopped(
        DeviceWatcher watcher,
        object virtualCustomSensorDeviceObj
    )
    {
        try
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage(
                "OnVirtualCustomSensorStopped : Entry! \n",
                LanletraSensorSupportFunc.fptrLog
            );
            clVirtualCustom = null;
        }
        catch (Exception ex)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage(
                "Exception in OnVirtualCustomSensorStopped : " + ex + "\n",
                LanletraSensorSupportFunc.fptrLog
            );
        }

        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "OnVirtualCustomSensorStopped : Exit! \n",
            LanletraSensorSupportFunc.fptrLog
        );
    }

    /// <summary>
    /// Watcher Added handler. It is async void, so an exception escaping it could not be observed
    /// by the watcher; everything is therefore caught and logged here. It opens the device by Id
    /// and stores it in clVirtualCustom, which makes the predicate that Enable passes to
    /// LanletraWaitForSensor true.
    /// </summary>
    public static async void OnVirtualCustomSensorAdded(
        DeviceWatcher watcher,
        DeviceInformation virtualCustomSensorDevice
    )
    {
        try
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage(
                "OnVirtualCustomSensorAdded : Entry! \n",
                LanletraSensorSupportFunc.fptrLog
            );

            // Each Added event overwrites the field, so if several matching devices arrive, the
            // last one opened is kept.
            clVirtualCustom = await CustomSensor.FromIdAsync(virtualCustomSensorDevice.Id);

            if (clVirtualCustom != null)
            {
                // The returned reading is discarded; data reaches the callback only through
                // ReadingChanged after Enable subscribes.
                clVirtualCustom.GetCurrentReading();
            }
            else
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage(
                    "OnVirtualCustomSensorAdded : clVirtualCustom is null\n",
                    LanletraSensorSupportFunc.fptrLog
                );
            }
        }
        catch (Exception ex)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage(
                "Exception in OnVirtualCustomSensorAdded : " + ex + "\n",
                LanletraSensorSupportFunc.fptrLog
            );
        }

        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "OnVirtualCustomSensorAdded : Exit! \n",
            LanletraSensorSupportFunc.fptrLog
        );
    }

    /// <summary>
    /// ReadingChanged handler. It reads thirteen properties from the sender's current reading, each
    /// looked up with a key from LanletraSensorSupportFunc.CustomKey at the index given by
    /// CustomKeyOrder, so that key table has to follow the enum's order. A missing key makes the
    /// dictionary indexer throw, and a negative or too-large value makes Convert.ToUInt32 throw. In
    /// both cases the catch logs the error and no callback is made for that reading.
    /// </summary>
    private unsafe static void OnVirtualCustomSensorReadingChanged(
        CustomSensor sender,
        CustomSensorReadingChangedEventArgs virtualCustomData
    )
    {
        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "OnVirtualCustomSensorReadingChanged : Entry! \n",
            LanletraSensorSupportFunc.fptrLog
        );
        // Taken before the try, so the Monitor.Exit in finally runs only when the lock is actually
        // held.
        Monitor.Enter(syncLock);
        try
        {
            var argIn = new ASL_ARG_IN();
            var argOut = new ASL_ARG_OUT();
            var outVirtualCustomData = new ASL_VirtualCustomData();
            var fLux = 0.0F;
            // All values start at zero and are sent only when clVirtualCustom is non-null, so a
            // reading that arrives after Disable cleared the field produces no callback.
            uint uiIsAccelPresent = 0,
                uiIsGyroPresent = 0,
                uiIsMagPresent = 0,
                uiIsSRAPresent = 0,
                uiIsACSPresent = 0,
                uiIsPRXPresent = 0,
                uiMode = 0,
                uiAngle = 0,
                uiLidState = 0,
                uiOnTableState = 0,
                uiInBagState = 0,
                uiIsHumanPresent = 0;
            if (clVirtualCustom != null)
            {
                // Reads from sender rather than from the field, so the data comes from the sensor
                // that raised the event.
                var virtualCustomCurrentData = sender.GetCurrentReading();
                // A null property value converts to 0, because Convert.ToUInt32(object) returns 0
                // for null.
                uiIsAccelPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsAccelPresent]
                    ]
                );
                uiIsGyroPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsGyroPresent]
                    ]
                );
                uiIsMagPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsMagPresent]
                    ]
                );
                uiIsSRAPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsSRAPresent]
                    ]
                );
                uiIsACSPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsACSPresent]
                    ]
                );
                uiIsPRXPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsPRXPresent]
                    ]
                );
                uiMode = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomMode]
                    ]
                );
                uiAngle = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomAngle]
                    ]
                );
                uiLidState = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomLidState]
                    ]
                );
                uiOnTableState = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomOnTableState]
                    ]
                );
                uiInBagState = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomInBagState]
                    ]
                );
                uiIsHumanPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsHumanPresent]
                    ]
                );
                // Lux is the only floating-point property; a stored double such as 123.4 is
                // rounded to single precision.
                fLux = Convert.ToSingle(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomLux]
                    ]
                );
                // Reached only after all thirteen conversions succeed; an exception above skips
                // both this copy and the callback.
                outVirtualCustomData.uiVirtualCustom_IsAccelPresent = uiIsAccelPresent;
                outVirtualCustomData.uiVirtualCustom_IsGyroPresent = uiIsGyroPresent;
                outVirtualCustomData.uiVirtualCustom_IsMagPresent = uiIsMagPresent;
                outVirtualCustomData.uiVirtualCustom_IsSRAPresent = uiIsSRAPresent;
                outVirtualCustomData.uiVirtualCustom_IsACSPresent = uiIsACSPresent;
                outVirtualCustomData.uiVirtualCustom_IsPRXPresent = uiIsPRXPresent;
                outVirtualCustomData.uiVirtualCustom_Mode = uiMode;
                outVirtualCustomData.uiVirtualCustom_Angle = uiAngle;
                outVirtualCustomData.uiVirtualCustom_LidState = uiLidState;
                outVirtualCustomData.uiVirtualCustom_OnTableState = uiOnTableState;
                outVirtualCustomData.uiVirtualCustom_InBagState = uiInBagState;
                outVirtualCustomData.uiVirtualCustom_IsHumanPresent = uiIsHumanPresent;
                outVirtualCustomData.fVirtualCustom_Lux = fLux;

                // Marks the payload as coming from the virtual custom sensor, with the same
                // sub-index that Enable and Disable accept.
                argIn.uiSensorIdx = (uint)ASL_SENSOR_INDEX.eSENSOR_INDEX_VIRTUAL_CUSTOM;
                argIn.uiSensorSubIdx = (uint)ASL_SENSOR_VIRTUAL_SUBINDEX.ASL_SENSOR_VIRTUAL_CUSTOM;
                // Points at a stack local, so the address is valid only until this method returns;
                // cbFunOnEvent has to copy the data rather than keep the pointer.
                argOut.uiBufferData = &outVirtualCustomData;
                // Byte length comes from the struct's unmanaged size, so adding a field to
                // ASL_VirtualCustomData changes it automatically.
                argOut.uiLength = (uint)sizeof(ASL_VirtualCustomData);

                // Trigger Callback
                LanletraSensorSupportFunc.cbFunOnEvent(&argIn, &argOut);
                LanletraSensorSupportFunc.LanletraLogDebugMessage(
                    "OnVirtualCustomSensorReadingChanged: Callback Done.\n",
                    LanletraSensorSupportFunc.fptrLog
                );
            }
        }
        catch (Exception ex)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage(
                "OnVirtualCustomSensorReadingChanged : Exception - " + ex + "\n",
                LanletraSensorSupportFunc.fptrLog
            );
        }
        finally
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage(
                "OnVirtualCustomSensorReadingChanged : Exit! \n",
                LanletraSensorSupportFunc.fptrLog
            );
            // Released in finally so that an exception in a conversion or in the callback cannot
            // leave the lock held and block every later reading.
            Monitor.Exit(syncLock);
        }
    }

    /// <summary>
    /// Takes an ASL_ARG_IN pointer and reads only its sub-index. pInArg has to be non-null because
    /// it is dereferenced for logging before the try. Returns ASL_STATUS as uint: success also when
    /// a sensor is already held; failure for any other sub-index, when no sensor is present after
    /// the wait, or on any exception.
    /// </summary>
    public unsafe static uint LanletraEnableVirtualCustom(void* pInArg)
    {
        var inData = (ASL_ARG_IN*)pInArg;
        var ret = ASL_STATUS.eSTATUS_SUCCESS;

        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "LanletraEnableVirtualCustom: Entry!\n",
            LanletraSensorSupportFunc.fptrLog
        );

        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "LanletraEnableVirtualCustom: SensorSubIdx: " + (*inData).uiSensorSubIdx + "\n",
            LanletraSensorSupportFunc.fptrLog
        );

        try
        {
            // Only this sub-index is supported; any other value returns failure without touching
            // the static state.
            if ((uint)ASL_SENSOR_VIRTUAL_SUBINDEX.ASL_SENSOR_VIRTUAL_CUSTOM == (*inData).uiSensorSubIdx)
            {
                // Skipping setup while a sensor is held keeps repeated Enable calls from adding a
                // second ReadingChanged subscription, which would deliver each reading twice.
                if (clVirtualCustom == null)
                {
                    strVirtualCustomSelector = CustomSensor.GetDeviceSelector(
                        sGUIDVirtualCustomDeviceVendorDefinedTypeID
                    );
                    watcherVirtualCustom = DeviceInformation.CreateWatcher(strVirtualCustomSelector);
                    // Attached before the watcher is handed to LanletraWaitForSensor, so an
                    // arrival during the wait reaches OnVirtualCustomSensorAdded.
                    watcherVirtualCustom.Added += OnVirtualCustomSensorAdded;
                    watcherVirtualCustom.Stopped += OnVirtualCustomSensorStopped;

                    // Set Data Handler After device arrival Due to Time Lag...
                    LanletraSensorSupportFunc.LanletraWaitForSensor(watcherVirtualCustom, () => clVirtualCustom != null);

                    // If no sensor is present after the wait, the call fails, but
                    // watcherVirtualCustom stays assigned, so Disable can still stop it.
                    if (clVirtualCustom == null)
                    {
                        LanletraSensorSupportFunc.LanletraLogDebugMessage(
                            "LanletraEnableVirtualCustom: clVirtualCustom is null\n",
                            LanletraSensorSupportFunc.fptrLog
                        );
                        ret = ASL_STATUS.eSTATUS_FAILURE;
                    }
                    else
                    {
                        LanletraSensorSupportFunc.LanletraLogDebugMessage(
                            "LanletraEnableVirtualCustom: clVirtualCustom is not null\n",
                            LanletraSensorSupportFunc.fptrLog
                        );
                        // ReportInterval is in milliseconds, so this requests a reading about
                        // every 16 ms, roughly 62 per second.
                        clVirtualCustom.ReportInterval = 16;
                        // Subscribed only after the sensor exists, because the handler has to
                        // attach to an opened CustomSensor.
                        clVirtualCustom.ReadingChanged += OnVirtualCustomSensorReadingChanged;
                    }
                }
            }
            else
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage(
                    "LanletraEnableVirtualCustom: SensorSubIdx Not supported\n",
                    LanletraSensorSupportFunc.fptrLog
                );
                ret = ASL_STATUS.eSTATUS_FAILURE;
            }
        }
        catch (Exception ex)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage(
                "Exception in LanletraEnableVirtualCustom : " + ex + "\n",
                LanletraSensorSupportFunc.fptrLog
            );
            ret = ASL_STATUS.eSTATUS_FAILURE;
        }

        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "LanletraEnableVirtualCustom : Exit!\n",
            LanletraSensorSupportFunc.fptrLog
        );

        return (uint)ret;
    }

    /// <summary>
    /// Reverses Enable for the virtual custom sub-index and, like Enable, dereferences pInArg
    /// before the try. If Enable never ran, watcherVirtualCustom is null, removing the handler
    /// throws, and the catch returns failure.
    /// </summary>
    public unsafe static uint LanletraDisableVirtualCustom(void* pInArg)
    {
        var inData = (ASL_ARG_IN*)pInArg;
        var ret = ASL_STATUS.eSTATUS_SUCCESS;

        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "LanletraDisableVirtualCustom: Entry!\n",
            LanletraSensorSupportFunc.fptrLog
        );

        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "LanletraDisableVirtualCustom: SensorSubIdx: " + (*inData).uiSensorSubIdx + "\n",
            LanletraSensorSupportFunc.fptrLog
        );

        try
        {
            if ((uint)ASL_SENSOR_VIRTUAL_SUBINDEX.ASL_SENSOR_VIRTUAL_CUSTOM == (*inData).uiSensorSubIdx)
            {
                // The sensor can be null if it never arrived or the watcher stopped; the watcher
                // is still torn down below.
                if (clVirtualCustom != null)
                {
                    clVirtualCustom.ReadingChanged -= OnVirtualCustomSensorReadingChanged;
                    // Setting 0 returns the sensor to its default report interval once the handler
                    // is removed.
                    clVirtualCustom.ReportInterval = 0;
                }
                // The Stopped handler is removed before Stop, so this stop does not run
                // OnVirtualCustomSensorStopped; the sensor reference is cleared directly below
                // instead.
                watcherVirtualCustom.Added -= OnVirtualCustomSensorAdded;
                watcherVirtualCustom.Stopped -= OnVirtualCustomSensorStopped;
                watcherVirtualCustom.Stop();
                // Clearing the field lets the next Enable build a fresh watcher and makes a
                // reading already in flight send nothing.
                clVirtualCustom = null;
            }
            else
            {
                LanletraSensorSupportFunc.LanletraLogDebugMessage(
                    "LanletraDisableVirtualCustom: SensorSubIdx Not supported\n",
                    LanletraSensorSupportFunc.fptrLog
                );
                ret = ASL_STATUS.eSTATUS_FAILURE;
            }
        }
        catch (Exception ex)
        {
            LanletraSensorSupportFunc.LanletraLogDebugMessage(
                "Exception in LanletraDisableVirtualCustom : " + ex + "\n",
                LanletraSensorSupportFunc.fptrLog
            );
            ret = ASL_STATUS.eSTATUS_FAILURE;
        }

        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "LanletraDisableVirtualCustom : Exit!\n",
            LanletraSensorSupportFunc.fptrLog
        );

        return (uint)ret;
    }
}
