using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors.Custom;

namespace DalveMex;

internal class LanletraSensorVirtualCustom
{
    private static CustomSensor clVirtualCustom = null;
    private static DeviceWatcher watcherVirtualCustom;
    private static string strVirtualCustomSelector;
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
    private static object syncLock = new object();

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

            clVirtualCustom = await CustomSensor.FromIdAsync(virtualCustomSensorDevice.Id);

            if (clVirtualCustom != null)
            {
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

    private unsafe static void OnVirtualCustomSensorReadingChanged(
        CustomSensor sender,
        CustomSensorReadingChangedEventArgs virtualCustomData
    )
    {
        LanletraSensorSupportFunc.LanletraLogDebugMessage(
            "OnVirtualCustomSensorReadingChanged : Entry! \n",
            LanletraSensorSupportFunc.fptrLog
        );
        Monitor.Enter(syncLock);
        try
        {
            var argIn = new ASL_ARG_IN();
            var argOut = new ASL_ARG_OUT();
            var outVirtualCustomData = new ASL_VirtualCustomData();
            var fLux = 0.0F;
            uint iIsAccelPresent = 0,
                iIsGyroPresent = 0,
                iIsMagPresent = 0,
                iIsSRAPresent = 0,
                iIsACSPresent = 0,
                iIsPRXPresent = 0,
                iMode = 0,
                uiAngle = 0,
                iLidState = 0,
                iOnTableState = 0,
                iInBagState = 0,
                iIsHumanPresent = 0;
            if (clVirtualCustom != null)
            {
                var virtualCustomCurrentData = sender.GetCurrentReading();
                iIsAccelPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsAccelPresent]
                    ]
                );
                iIsGyroPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsGyroPresent]
                    ]
                );
                iIsMagPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsMagPresent]
                    ]
                );
                iIsSRAPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsSRAPresent]
                    ]
                );
                iIsACSPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsACSPresent]
                    ]
                );
                iIsPRXPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsPRXPresent]
                    ]
                );
                iMode = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomMode]
                    ]
                );
                uiAngle = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomAngle]
                    ]
                );
                iLidState = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomLidState]
                    ]
                );
                iOnTableState = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomOnTableState]
                    ]
                );
                iInBagState = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomInBagState]
                    ]
                );
                iIsHumanPresent = Convert.ToUInt32(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomIsHumanPresent]
                    ]
                );
                fLux = Convert.ToSingle(
                    virtualCustomCurrentData.Properties[
                        LanletraSensorSupportFunc.CustomKey[(int)CustomKeyOrder.VirtualCustomLux]
                    ]
                );
                outVirtualCustomData.uiVirtualCustom_IsAccelPresent = iIsAccelPresent;
                outVirtualCustomData.uiVirtualCustom_IsGyroPresent = iIsGyroPresent;
                outVirtualCustomData.uiVirtualCustom_IsMagPresent = iIsMagPresent;
                outVirtualCustomData.uiVirtualCustom_IsSRAPresent = iIsSRAPresent;
                outVirtualCustomData.uiVirtualCustom_IsACSPresent = iIsACSPresent;
                outVirtualCustomData.uiVirtualCustom_IsPRXPresent = iIsPRXPresent;
                outVirtualCustomData.uiVirtualCustom_Mode = iMode;
                outVirtualCustomData.uiVirtualCustom_Angle = uiAngle;
                outVirtualCustomData.uiVirtualCustom_LidState = iLidState;
                outVirtualCustomData.uiVirtualCustom_OnTableState = iOnTableState;
                outVirtualCustomData.uiVirtualCustom_InBagState = iInBagState;
                outVirtualCustomData.uiVirtualCustom_IsHumanPresent = iIsHumanPresent;
                outVirtualCustomData.fVirtualCustom_Lux = fLux;

                argIn.uiSensorIdx = (uint)ASL_SENSOR_INDEX.eSENSOR_INDEX_VIRTUAL_CUSTOM;
                argIn.uiSensorSubIdx = (uint)ASL_SENSOR_VIRTUAL_SUBINDEX.ASL_SENSOR_VIRTUAL_CUSTOM;
                argOut.uiBufferData = &outVirtualCustomData;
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
            Monitor.Exit(syncLock);
        }
    }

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
            if ((uint)ASL_SENSOR_VIRTUAL_SUBINDEX.ASL_SENSOR_VIRTUAL_CUSTOM == (*inData).uiSensorSubIdx)
            {
                if (clVirtualCustom == null)
                {
                    strVirtualCustomSelector = CustomSensor.GetDeviceSelector(
                        sGUIDVirtualCustomDeviceVendorDefinedTypeID
                    );
                    watcherVirtualCustom = DeviceInformation.CreateWatcher(strVirtualCustomSelector);
                    watcherVirtualCustom.Added += OnVirtualCustomSensorAdded;
                    watcherVirtualCustom.Stopped += OnVirtualCustomSensorStopped;

                    // Set Data Handler After device arrival Due to Time Lag...
                    LanletraSensorSupportFunc.LanletraWaitForSensor(watcherVirtualCustom, () => clVirtualCustom != null);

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
                        clVirtualCustom.ReportInterval = 16;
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
                if (clVirtualCustom != null)
                {
                    clVirtualCustom.ReadingChanged -= OnVirtualCustomSensorReadingChanged;
                    clVirtualCustom.ReportInterval = 0;
                }
                watcherVirtualCustom.Added -= OnVirtualCustomSensorAdded;
                watcherVirtualCustom.Stopped -= OnVirtualCustomSensorStopped;
                watcherVirtualCustom.Stop();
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
