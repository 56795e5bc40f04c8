using System;

namespace DalveMex
{
    /// <summary>
    /// Reports errors.
    /// </summary>
    internal enum ASL_STATUS
    {
        /// <summary>
        /// Successful function call.
        /// </summary>
        eSTATUS_SUCCESS,
        /// <summary>
        /// Failed function call.
        /// </summary>
        eSTATUS_FAILURE
    };

    /// <summary>
    /// Identifies the version of a returned structure.
    /// </summary>
    internal enum ASL_VERSION
    {
        /// <summary>
        /// Version1 of the data structures.
        /// </summary>
        eDESC_VER1 = 1
    };

    /// <summary>
    /// Sensor index enumerations.
    /// </summary>
    internal enum ASL_SENSOR_INDEX
    {
        /// <summary>
        /// Members without an explicit value count up from the one before: GYRO is 1, PRX2 is 6,
        /// GYRO2 is 7, WALLERITE is 8 and PEDO is 9.
        /// </summary>
        eSENSOR_INDEX_ACCEL = 0, // Accelerometer index. Reserving 0-6 for Windows Standard Sensor types.
        eSENSOR_INDEX_GYRO,	// Gyroscope index.
        eSENSOR_INDEX_MAG,	// Magnetometer index.
        eSENSOR_INDEX_SRA,	// SRA Sensor index.
        eSENSOR_INDEX_ACS,	// Auto color sensor index.
        eSENSOR_INDEX_PRX,	// Proximity sensor index.
        eSENSOR_INDEX_PRX2,	// Proximity sensor-2 index.
        eSENSOR_INDEX_GYRO2,// Gyroscope-2 index.
        eSENSOR_INDEX_WALLERITE, // Wallerite Index.
        eSENSOR_INDEX_PEDO,  // Pedo PMD Index.
        /// <summary>
        /// Values 10 to 14 have no member. GENERIC and VIRTUAL_CUSTOM carry fixed numbers, so
        /// adding members above them leaves 15 and 16 unchanged. Inserting a member above PEDO
        /// would renumber every implicit value after it.
        /// </summary>
        eSENSOR_INDEX_GENERIC = 15, // Generic Device index.
        eSENSOR_INDEX_VIRTUAL_CUSTOM = 16, // Virtual Device index
    };

    /// <summary>
    /// Sub-Sensor index enumerations.
    /// </summary>
    internal enum ASL_SUB_INDEX_ACCEL
    {
        /// <summary>
        /// Each sensor has its own sub-index enum, and each starts numbering again. A sub-index
        /// number therefore means something only together with its sensor index.
        /// </summary>
        eSUB_ACCEL_DEFAULT = 0,         // (default) WINDOWS_ACCELEROMETER_3D_DEVICE_MOTION handler
        eSUB_ACCEL_SIMPLE_ORIENTATION, // WINDOWS_ACCELEROMETER_3D_DEVICE_ORIENTATION_UPDATE handler
        eSUB_ACCEL_RAW_CUSTOM, // Accelerometer Raw data to be used with Generic sensor polling mode, using the generic sensor apis.
    };

    internal enum ASL_SUB_INDEX_GYRO
    {
        eSUB_GYRO_DEFAULT = 0       // WINDOWS_GYROMETER_3D_DEVICE_MOTION handler
    };

    internal enum ASL_SUB_INDEX_MAG
    {
        eSUB_MAG_DEFAULT = 0,		// (default) WINDOWS_MAGNETOMETER_3D_DEVICE_MOTION handler
        eSUB_MAG_ROT_VECTOR,        // WINDOWS_MAGNETOMETER_3D_DEVICE_ORIENTATION_UPDATE handler for Rotation vector data
        eSUB_MAG_RAW_CUSTOM,        // Magnetometer Raw data to be used with Generic sensor polling mode, using the generic sensor apis.
        eSUB_MAG_ECOMPASS           // Processed EC data
    };

    internal enum ASL_SUB_INDEX_SRA
    {
        eSUB_SRA_DEFAULT = 0       // (default) WINDOWS_SRA_3D_DEVICE_MOTION handler
    };

    internal enum ASL_SUB_INDEX_ACS
    {
        eSUB_ACS_DEFAULT = 0,       // default states light
        eSUB_ACS_CUSTOM,        // custom sub-index
    };

    internal enum ASL_SUB_INDEX_PRX
    {
        eSUB_PRX_DEFAULT = 0,       // default states prx event about human presence
        eSUB_PRX_CUSTOM_DEFAULT, // to get default data through register polling
        eSUB_PRX_CUSTOM_REC, // to get recording data through register polling
        eSUB_PRX_FACE_INFO, // to get face info like orientation in X, Y and Z, lux value, human present ( as part of FLAG bit 0 )
        eSUB_PRX_GESTURE_POSTURE, // to get detected gesture and US TOF chip detected posture
    };

    internal enum ASL_SUB_INDEX_GYRO2
    {
        eSUB_GYRO2_CUSTOM_DEFAULT = 0,       // (custom sub-index)  gyro1/2 result
    };

    internal enum ASL_SUB_INDEX_VIRTUAL_CUSTOM
    {
        /// <summary>
        /// Numbering starts at 1 here, so this enum's default value 0 has no named member.
        /// </summary>
        eSUB_VIRTUAL_CUSTOM_INFO = 1,       // 3DOF orientation + all sensor presence information
    };
}
