/*
 * Plain value types that carry sensor readings and status as fields only, with no methods or
 * shared state. Because C# structs default to sequential layout, the declared order and types of
 * the fields fix each struct's memory shape, so reordering or retyping a field changes that shape.
 */
namespace DalveMex
{
    /// <summary>
    /// Holds one set of SRA readings: a 64-bit timestamp first, then 32-bit unsigned, float and
    /// signed fields, where the raw axes are signed int and the other axes are float.
    /// </summary>
    public struct ASL_SRADefaultData
    {
        public ulong uiSRA_Default_Mp2Timestamp;           // Timestamp
        public uint uiSRA_Default_Angle;                 // Angle in integer format
        public uint uiSRA_Default_Mode;                  // Mode Tablet/Laptop/Stand/Tent
        public float fSRA_Default_X;                      // X Axis
        public float fSRA_Default_Y;                      // Y Axis
        public float fSRA_Default_Z;                      // Z Axis
        public uint uiSRA_Default_OnTable;
        public uint uiSRA_Default_InBagReported;
        public uint uiSRA_Default_InBagActual;
        public uint uiSRA_Default_LidState;
        public int iSRA_Default_RawX;                     // SRA X Axis
        public int iSRA_Default_RawY;                     // SRA Y Axis
        public int iSRA_Default_RawZ;                     // SRA Z Axis
        public uint uiSRA_Default_CalibStatus;             // SRA calibration status
        public uint uiSRA_Default_PickUpCount;
        public uint uiSRA_Default_StabilityTimer;
        public uint uiSRA_Default_PowerState;              // Current Power State
        public uint uiSRA_Default_OutOfBagCounter;
        public uint uiSRA_Default_PacketNum;
        public uint uiSRA_Default_OTDSource;               // OnTable detection source
        public uint uiSRA_Default_IOBSource;               // InBag detection source
        public uint uiSRA_Default_InTransportState;
        public uint uiSRA_Default_WkmpCount;
    };

    /// <summary>
    /// The presence and state fields are uint rather than bool, so each takes four bytes; only the
    /// lux value is a float.
    /// </summary>
    public struct ASL_VirtualCustomData
    {
        public uint uiVirtualCustom_IsAccelPresent;
        public uint uiVirtualCustom_IsGyroPresent;
        public uint uiVirtualCustom_IsMagPresent;
        public uint uiVirtualCustom_IsSRAPresent;
        public uint uiVirtualCustom_IsACSPresent;
        public uint uiVirtualCustom_IsPRXPresent;
        public uint uiVirtualCustom_Mode;
        public uint uiVirtualCustom_Angle;
        public uint uiVirtualCustom_LidState;
        public uint uiVirtualCustom_OnTableState;
        public uint uiVirtualCustom_InBagState;
        public uint uiVirtualCustom_IsHumanPresent;
        public float fVirtualCustom_Lux;
    };

    /// <summary>
    /// Wraps a single 32-bit unsigned value, so a V1 instance is four bytes.
    /// </summary>
    public struct ASL_SENSOR_ADDITIONAL_INFO_V1
    {
        public uint uiPRXAdditionalInfo;
    };
}
