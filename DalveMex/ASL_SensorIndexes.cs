namespace DalveMex
{
    /// <summary>
    /// Sensor index as passed in ASL_ARG_IN.uiSensorIdx (same values as ASL_SENSOR_INDEX).
    /// </summary>
    internal enum LANLETRA_SENSOR_STATUS
    {
        /// <summary>
        /// The values are what the event receiver gets as the sensor index. 6 is not used, and the
        /// virtual sensor sits at 16.
        /// </summary>
        LANLETRA_ACCEL_SENSOR = 0,
        LANLETRA_GYRO_SENSOR = 1,
        LANLETRA_MAG_SENSOR = 2,
        LANLETRA_SRA_SENSOR = 3,
        LANLETRA_ACS_SENSOR = 4,
        LANLETRA_PROXIMITY_SENSOR = 5,
        LANLETRA_GYRO2_SENSOR = 7,
        LANLETRA_VIRTUAL_CUSTOM = 16
    };

    /// <summary>
    /// Bits of the enabled-sensor masks: SENSOR_INSTANCE_n is sub-index n-1.
    /// </summary>
    internal enum ASL_SENSORS : uint
    {
        /// <summary>
        /// A mask combines these bits, so enabling instances 1 and 3 gives 0x5.
        /// </summary>
        SENSOR_INSTANCE_1 = 1 << 0,
        SENSOR_INSTANCE_2 = 1 << 1,
        SENSOR_INSTANCE_3 = 1 << 2,
        SENSOR_INSTANCE_4 = 1 << 3,
        SENSOR_INSTANCE_5 = 1 << 4
    };

    internal enum ASL_SENSOR_IDX
    {
        eATTR_SENSOR_TYPE_ACCEL = 0
    };

    internal enum ASL_SENSOR_ACCEL_IDX
    {
        eATTR_SENSOR_TYPE_ACCEL_DEFAULT = 0,
        eATTR_SENSOR_TYPE_ACCEL_SIMPLE_ORIENTATION,
        eATTR_SENSOR_TYPE_ACCEL_RAW
    };

    internal enum SENSOR_IDX
    {
        /// <summary>
        /// Equals LANLETRA_MAG_SENSOR, and the two must stay equal.
        /// </summary>
        MAG_SENSOR_IDX = 2
    };

    internal enum MAG_SUB_IDX
    {
        MAG_DEFAULT_SENSOR_IDX = 0,
        MAG_ROT_VECTOR_IDX,
        MAG_RAW_CUSTOM_IDX,
        MAG_COMPASS_IDX
    };

    internal enum SENSOR_TYPE
    {
        /// <summary>
        /// Equals LANLETRA_SRA_SENSOR, and the two must stay equal.
        /// </summary>
        eSENSOR_TYPE_SRA = 3
    };

    internal class LanletraAtlHidDevices
    {
        internal enum deviceIds
        {
            /// <summary>
            /// Equals LANLETRA_ACS_SENSOR and is sent as uiSensorIdx with every ACS event, default
            /// or custom.
            /// </summary>
            ACS = 4
        };
    }

    internal enum ASL_SensorACSidx
    {
        /// <summary>
        /// DEFAULT selects the LightSensor path and CUSTOM the CustomSensor path in
        /// LanletraEnableACS and LanletraDisableACS. Any other value fails.
        /// </summary>
        DEVICE_ACS_DEFAULT = 0,
        DEVICE_ACS_CUSTOM
    };

    /// <summary>
    /// Position in CustomKey of each value of the custom ACS reading.
    /// </summary>
    internal enum ASL_CustomACSIndex
    {
        /// <summary>
        /// The order is the index into CustomKey, so inserting or moving a member shifts the key of
        /// every member after it.
        /// </summary>
        AMS_LUX_F32 = 0,
        AMS_TCP_U32,
        AMS_CIE_X_F32,
        AMS_CIE_Y_F32,
        AMS_CIE_X_UNCORR_F32,
        AMS_CIE_Y_UNCORR_F32,
        AMS_CIE_Z_UNCORR_F32,
        AMS_COLOR_X_U32,
        AMS_COLOR_Y_U32,
        AMS_COlOR_Z_U32,
        AMS_IR_U32,
        AMS_IR2_U32,
        AMS_ATIME_U32,
        AMS_AGAIN_U32,
        AMS_DATA_ISVALID_U32,
        AMS_TRISTIMULUS_X_U32,
        AMS_TRISTIMULUS_Y_U32,
        AMS_TRISTIMULUS_Z_U32,
        AMS_TRISTIMULUS_IR1_U32,
        AMS_LUX_GAIN_U32,
        AMS_CALIB_STATUS_U32,
        AMS_SAMPLING_PERIOD_U32,
        AMS_CSD_DATA_VALID_U32,
        AMS_CSD_CAP_0_U64,
        AMS_CSD_CAP_1_U32,
        AMS_CSD_CAP_2_U32,
        AMS_CSD_CAP_3_U32,
        AMS_CSD_OFFSET_VALID_U32,
        AMS_CSD_OFFSET_V0_VERSION_U32,
        AMS_CSD_V1_0_SERIAL_NUMBER_HI_U32,
        AMS_CSD_V1_0_SERIAL_NUMBER_LO_U32,
        AMS_CSD_V1_0_TRISTIMULUS_X_F32,
        AMS_CSD_V1_0_TRISTIMULUS_Y_F32,
        AMS_CSD_V1_0_TRISTIMULUS_Z_F32,
        AMS_CSD_V1_0_VERSION_U32,
        AMS_CSD_V1_0_LIGHT_TYPE_U32,
        AMS_CSD_V1_0_DUV_F32,
        AMS_CSD_V1_0_FLICKER_FREQ_F32,
        AMS_CSD_V1_0_HGL_COUNT_U32,
        AMS_CSD_V1_0_HGH_COUNT_U32,
        AMS_CSD_V1_0_CLR_COUNT_U32,
        AMS_CSD_V1_0_CH_X_GAIN_U32,
        AMS_CSD_V1_0_CH_Y_GAIN_U32,
        AMS_CSD_V1_0_CH_Z_GAIN_U32,
        AMS_CSD_V1_0_CH_IR_GAIN_U32,
        AMS_CSD_V1_0_CH_HGL_GAIN_U32,
        AMS_CSD_V1_0_CH_HGH_GAIN_U32,
        AMS_CSD_V1_0_CH_CLR_GAIN_U32,
        AMS_CSD_V1_0_MOD7_GAIN_U32,
        ALS_UNSCALED_LUX_F32
    };

    internal enum ASL_INT_SENSOR_IDX
    {
        /// <summary>
        /// Equals LANLETRA_PROXIMITY_SENSOR, and the two must stay equal.
        /// </summary>
        ASL_INT_PRX = 5
    };

    internal enum ASL_PRX_ATTRIB_CATEGORY
    {
        ASL_PRX_ATTRIB_DEFAULT = 0,
        ASL_PRX_ATTRIB_CUSTOM_DEFAULT,
        ASL_PRX_ATTRIB_CUSTOM_RECORDER,
        ASL_PRX_ATTRIB_CUSTOM_FACEINFO,
        ASL_PRX_ATTRIB_CUSTOM_GESTUREPOSTURE
    };

    internal enum ASL_SENSOR_VIRTUAL_SUBINDEX
    {
        ASL_SENSOR_VIRTUAL_CUSTOM = 1
    };

    /// <summary>
    /// Position in CustomKey of each value of the virtual custom reading.
    /// </summary>
    internal enum CustomKeyOrder
    {
        /// <summary>
        /// The order is the index into CustomKey, so inserting or moving a member shifts every key
        /// after it.
        /// </summary>
        VirtualCustomIsAccelPresent = 0,
        VirtualCustomIsGyroPresent,
        VirtualCustomIsMagPresent,
        VirtualCustomIsSRAPresent,
        VirtualCustomIsACSPresent,
        VirtualCustomIsPRXPresent,
        VirtualCustomMode,
        VirtualCustomAngle,
        VirtualCustomLidState,
        VirtualCustomOnTableState,
        VirtualCustomInBagState,
        VirtualCustomIsHumanPresent,
        VirtualCustomLux
    };
}
