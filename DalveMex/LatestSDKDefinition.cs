/*
 * Declares the structs passed by pointer between the sensor code and its callback. ASL_ARG_IN and
 * ASL_ARG_OUT carry sensor indices, a payload pointer and the payload's byte length, and the other
 * structs are payload layouts, one per kind of data. All use the default sequential layout, so
 * field order and types fix every byte offset; reordering, retyping or inserting a field moves the
 * bytes any reader of the buffer relies on. Each struct holds only primitives, pointers, fixed
 * buffers and nested structs of these, which keeps it unmanaged so that sizeof and address-of work
 * on it.
 */
using System.Runtime.CompilerServices;

namespace DalveMex;

/// <summary>
/// On a 64-bit process the pointer takes 8 bytes and the two uints 4 each, for 16 bytes in total;
/// on 32-bit the struct is 12 bytes. The reading handler builds this struct with new, so pLibCtx
/// stays null there.
/// </summary>
public struct ASL_ARG_IN
{
    public unsafe void* pLibCtx;
    public uint uiSensorIdx;
    public uint uiSensorSubIdx;
}

/// <summary>
/// uiBufferData points at one payload struct and uiLength holds its size in bytes. Nothing here
/// names the struct type, so the receiver relies on the indices in ASL_ARG_IN. On 64-bit the 8-byte
/// pointer plus the 4-byte length pad to 16 bytes.
/// </summary>
public struct ASL_ARG_OUT
{
    public unsafe void* uiBufferData;
    public uint uiLength;
}

/// <summary>
/// A version number paired with an untyped pointer; this struct does not fix the layout behind the
/// pointer.
/// </summary>
public struct ASL_ADDITIONAL_INFO
{
    public uint uiVersion;
    public unsafe void* psSensorAdditionalInfo;
}

/// <summary>
/// Layout by example: the ulong timestamp fills bytes 0 to 7, and the floats and uints run on in
/// 4-byte steps. uiACS_Custom_CSD_0 lands at offset 104, which is already 8-aligned, so no padding
/// is added. The four CSD words end at 136, the two uints that follow end at 144, and the nested
/// 80-byte offset struct brings the total to 224 bytes.
/// </summary>
public struct ASL_ACSCustomData
{
    public ulong uiACS_Custom_Mp2Timestamp;
    public float fACS_Custom_LightLevel_Lux;
    public uint uiACS_Custom_LightTemperature_Kelvins;
    public float fACS_Custom_LightChromaticityX;
    public float fACS_Custom_LightChromaticityY;
    public float fACS_Custom_TristimulusX;
    public float fACS_Custom_TristimulusY;
    public float fACS_Custom_TristimulusZ;
    public uint uiACS_Custom_ColorX;
    public uint uiACS_Custom_ColorY;
    public uint uiACS_Custom_ColorZ;
    public uint uiACS_Custom_Ir1;
    public uint uiACS_Custom_Ir2;
    public uint uiACS_Custom_Atime;
    public uint uiACS_Custom_Again;
    public uint uiACS_Custom_IsValid;
    public float fACS_Custom_Kx;
    public float fACS_Custom_Ky;
    public float fACS_Custom_Kz;
    public float fACS_Custom_Kir1;
    public float fACS_Custom_LuxGain;
    public float fACS_Custom_UnScaledLux;
    public uint uiACS_Custom_CalibStatus;
    public uint uiACS_Custom_SamplingPeriod;
    public uint uiACS_Custom_CSDFlag;
    public ulong uiACS_Custom_CSD_0;
    public ulong uiACS_Custom_CSD_1;
    public ulong uiACS_Custom_CSD_2;
    public ulong uiACS_Custom_CSD_3;
    public uint uiACS_Custom_CSDOffsetValidFlag;
    public uint uiACS_Custom_Offset0Version;
    public ASL_ACSCustomOffset0DataV1 sACS_Custom_Offset0DataV1;
}

/// <summary>
/// Twenty 4-byte fields, 80 bytes with no padding, embedded by value at the end of
/// ASL_ACSCustomData.
/// </summary>
public struct ASL_ACSCustomOffset0DataV1
{
    public uint uiSerialNrHigh;
    public uint uiSerialNrLow;
    public float fTriX;
    public float fTriY;
    public float fTriZ;
    public uint uiVersion;
    public uint uiLightType;
    public float fDUV;
    public float fFlickerFreq;
    public uint uiHgLCount;
    public uint uiHgHCount;
    public uint uiCLRCount;
    public uint uiChGainX;
    public uint uiChGainY;
    public uint uiChGainZ;
    public uint uiChGainIR;
    public uint uiChGainHgL;
    public uint uiChGainHgH;
    public uint uiChGainCLR;
    public uint uiMod7Gain;
}

/// <summary>
/// Four 4-byte fields, 16 bytes with no padding.
/// </summary>
public struct ASL_ACSDefaultData
{
    public float fACS_Default_Lux;
    public uint uiACS_Default_Light_Temperature;
    public float fACS_Default_ChromaticityX;
    public float fACS_Default_ChromaticityY;
}

public struct ASL_AccelDefaultData
{
    public float fAccel_Default_X;
    public float fAccel_Default_Y;
    public float fAccel_Default_Z;
}

/// <summary>
/// One ulong followed by twenty-four 4-byte fields, 8 + 96 = 104 bytes with no padding. The axis
/// and gyro fields are signed int while the state fields are uint, so each must be read with the
/// matching sign.
/// </summary>
public struct ASL_AccelRawCustomData
{
    public ulong uiAccel_RawCustom_Mp2Timestamp;
    public int iAccel_RawCustom_X;
    public int iAccel_RawCustom_Y;
    public int iAccel_RawCustom_Z;
    public uint uiAccel_RawCustom_LidState;
    public uint uiAccel_RawCustom_InBagStateActual;
    public uint uiAccel_RawCustom_InBagStateReported;
    public uint uiAccel_RawCustom_OutOfBag;
    public uint uiAccel_RawCustom_OnTableState;
    public uint uiAccel_RawCustom_Mode;
    public uint uiAccel_RawCustom_Angle;
    public uint uiAccel_RawCustom_PickUpCount;
    public uint uiAccel_RawCustom_StabilityTimer;
    public uint uiAccel_RawCustom_CalibStatus;
    public uint uiAccel_RawCustom_DeviceInBagMLC;
    public uint uiAccel_RawCustom_PowerState;
    public uint uiAccel_RawCustom_OutOfBagCounter;
    public uint uiAccel_RawCustom_CurrPacketNum;
    public int iAccel_RawCustom_GyroX;
    public int iAccel_RawCustom_GyroY;
    public int iAccel_RawCustom_GyroZ;
    public uint uiAccel_RawCustom_OTDSource;
    public uint uiAccel_RawCustom_IOBSource;
    public uint uiAccel_RawCustom_InTransportState;
    public uint uiAccel_RawCustom_WkmpCount;
}

public struct ASL_AccelSimpleOrientationData
{
    public uint uiAccel_SimpleOrientation_DevOrientation;
}

/// <summary>
/// An 8-byte timestamp, three floats and three ints make 32 bytes, so the float and int values of
/// one sample travel together.
/// </summary>
public struct ASL_Gyro2CustomDefaultData
{
    public ulong uiGyro2_CustomDefault_Mp2Timestamp;
    public float fGyro2_CustomDefault_X;
    public float fGyro2_CustomDefault_Y;
    public float fGyro2_CustomDefault_Z;
    public int iGyro2_CustomDefault_RawX;
    public int iGyro2_CustomDefault_RawY;
    public int iGyro2_CustomDefault_RawZ;
}

public struct ASL_GyroDefaultData
{
    public float fGyro_Default_X;
    public float fGyro_Default_Y;
    public float fGyro_Default_Z;
}

public struct ASL_MagCompassData
{
    public float fMag_Compass_MagneticNorth;
    public float fMag_Compass_TrueNorth;
}

public struct ASL_MagDefaultData
{
    public float fMag_Default_X;
    public float fMag_Default_Y;
    public float fMag_Default_Z;
    public uint uiMag_Default_DirectionalAccuracy;
}

/// <summary>
/// An 8-byte timestamp followed by twelve 4-byte fields, 56 bytes with no padding.
/// </summary>
public struct ASL_MagRawCustomData
{
    public ulong uiMag_RawCustom_MagMp2Timestamp;
    public int iMag_RawCustom_X;
    public int iMag_RawCustom_Y;
    public int iMag_RawCustom_Z;
    public uint uiMag_RawCustom_MagAccuracy;
    public float fMag_RawCustom_QuatW;
    public float fMag_RawCustom_QuatX;
    public float fMag_RawCustom_QuatY;
    public float fMag_RawCustom_QuatZ;
    public float fMag_RawCustom_AccurInPercentage;
    public int iMag_RawCustom_DeclinationAngle;
    public int iMag_RawCustom_RotationAngle;
    public uint uiMag_RawCustom_CalibStatus;
}

/// <summary>
/// Seven 4-byte fields, 28 bytes; the two angles are signed.
/// </summary>
public struct ASL_MagRotVectorData
{
    public float fMag_RotVector_QuatW;
    public float fMag_RotVector_QuatX;
    public float fMag_RotVector_QuatY;
    public float fMag_RotVector_QuatZ;
    public uint uiMag_RotVector_Accuracy;
    public int iMag_RotVector_DeclinationAngle;
    public int iMag_RotVector_RotationAngle;
}

/// <summary>
/// Padding example: the timestamp fills bytes 0 to 7, and twenty-one uints fill 8 to 91.
/// uiPRX_CustomDefault_CSD_0 needs 8-byte alignment, so it starts at 96 and leaves 4 unused bytes.
/// The four CSD words end at 128, WoVCount takes 128 to 131, and the struct pads to 136 bytes.
/// Moving WoVCount ahead of CSD_0 would change both offsets.
/// </summary>
public struct ASL_PRXCustomDefaultData
{
    public ulong uiPRX_CustomDefault_Mp2Timestamp;
    public uint uiPRX_CustomDefault_Presence;
    public uint uiPRX_CustomDefault_Confidence;
    public uint uiPRX_CustomDefault_Distance;
    public uint uiPRX_CustomDefault_LeaveTime;
    public uint uiPRX_CustomDefault_SensitivityDistance;
    public uint uiPRX_CustomDefault_SensitivityMotionThresold;
    public uint uiPRX_CustomDefault_SensitivityAirplaneMode;
    public uint uiPRX_CustomDefault_PresenceState;
    public uint uiPRX_CustomDefault_ScreenAngle;
    public uint uiPRX_CustomDefault_ApprDistThreshold;
    public uint uiPRX_CustomDefault_DetectDistThreshold;
    public uint uiPRX_CustomDefault_ApproachTimeOut;
    public uint uiPRX_CustomDefault_ObsrFovDistThreshold;
    public uint uiPRX_CustomDefault_StatCloseObjMaxDistance;
    public uint uiPRX_CustomDefault_ConfidenceThreshold;
    public uint uiPRX_CustomDefault_ShortRange;
    public uint uiPRX_CustomDefault_OpFrequency;
    public uint uiPRX_CustomDefault_LongRange;
    public uint uiPRX_CustomDefault_FeatureEnableMask;
    public uint uiPRX_CustomDefault_SensorMode;
    public uint uiPRX_CustomDefault_CSDFlag;
    public ulong uiPRX_CustomDefault_CSD_0;
    public ulong uiPRX_CustomDefault_CSD_1;
    public ulong uiPRX_CustomDefault_CSD_2;
    public ulong uiPRX_CustomDefault_CSD_3;

    public uint uiPRX_CustomDefault_WoVCount;

}

/// <summary>
/// Embeds ASL_PRXDefaultFaceInfo by value, so its 164 bytes follow the three uints at offset 12,
/// for 176 bytes in total.
/// </summary>
public struct ASL_PRXDefaultData
{
    public uint uiPRX_Default_Detect;
    public uint uiPRX_Default_Distance;
    public uint uiPRX_Default_AttnDetect;
    public ASL_PRXDefaultFaceInfo sPRX_Default_FaceInfo;
}

/// <summary>
/// Each fixed buffer stores five elements inline, so the struct holds no pointers and copies as one
/// 164-byte block: 4 bytes plus eight arrays of 20 bytes. Fixed-buffer indexing is not
/// bounds-checked, so an index of 5 or more reads past the buffer.
/// </summary>
public struct ASL_PRXDefaultFaceInfo
{
    public uint uiPRX_Default_FaceInfo_DetectedPersonsCount;
    public unsafe fixed uint uiPRX_Default_FaceInfo_PersonId[5];

    public unsafe fixed uint uiPRX_Default_FaceInfo_Distance[5];

    public unsafe fixed uint uiPRX_Default_FaceInfo_AttenDetect[5];

    public unsafe fixed float fPRX_Default_FaceInfo_HeadRoll[5];

    public unsafe fixed float fPRX_Default_FaceInfo_HeadYaw[5];

    public unsafe fixed float fPRX_Default_FaceInfo_HeadPitch[5];

    public unsafe fixed float fPRX_Default_FaceInfo_HeadAzimuth[5];

    public unsafe fixed float fPRX_Default_FaceInfo_HeadAltitude[5];
}

/// <summary>
/// The five faces are separate named fields because C# fixed buffers accept only primitive element
/// types, not structs. The size is two uints plus five 44-byte ASL_FaceInfo values, 228 bytes.
/// </summary>
public struct ASL_PRXFaceInfo
{
    public uint uiPRX_FaceInfo_FaceNum;
    public uint uiPRX_FaceInfo_Shoulder_surfing_status;
    public ASL_FaceInfo sPRX_FaceInfo0;
    public ASL_FaceInfo sPRX_FaceInfo1;
    public ASL_FaceInfo sPRX_FaceInfo2;
    public ASL_FaceInfo sPRX_FaceInfo3;
    public ASL_FaceInfo sPRX_FaceInfo4;
}

/// <summary>
/// Eleven 4-byte fields, 44 bytes; the bounding-box and head-angle fields are signed ints.
/// </summary>
public struct ASL_FaceInfo
{
    public uint uiFaceInfo_FaceId;
    public uint uiFaceInfo_Confidence;
    public uint uiFaceInfo_Distance;
    public int iFaceInfo_bb_x;
    public int iFaceInfo_bb_y;
    public int iFaceInfo_bb_w;
    public int iFaceInfo_bb_h;
    public int iFaceInfo_Head_pitch;
    public int iFaceInfo_Head_yaw;
    public int iFaceInfo_Head_roll;
    public uint uiFaceInfo_HeadAttnStatus;
}

/// <summary>
/// The gesture block (20 bytes) and posture block (52 bytes) end at offset 72, which is already
/// 8-aligned, so the recognition block and its ulongs follow with no padding; the total is 128
/// bytes.
/// </summary>
public struct ASL_PRXGesturePostureInfo
{
    public ASL_GestureInfo sPRX_GestureInfo;
    public ASL_PostureInfo sPRX_PostureInfo;
    public ASL_RecognitionInfo sPRX_RecognitionInfo;
}

public struct ASL_GestureInfo
{
    public uint uiLeft_x;
    public uint uiWidth;
    public uint uiTop_y;
    public uint uiHeight;
    public uint uiGestureID;
}

public struct ASL_PostureInfo
{
    public int iShoulderRight_X;
    public int iShoulderRight_Y;
    public int iShoulderLeft_X;
    public int iShoulderLeft_Y;
    public int iFaceCenter_X;
    public int iFaceCenter_Y;
    public int iFaceWidth;
    public int iFaceHeight;
    public uint uiPostureId;
    public int iChinShoulderDistance;
    public int iNeckTilt;
    public int iHeadTilt;
    public int iBodyTilt;
}

/// <summary>
/// Seven uints end at offset 28, so the first ulong is padded to offset 32 and the struct takes 56
/// bytes.
/// </summary>
public struct ASL_RecognitionInfo
{
    public uint uiRecognition_Type;
    public uint uiRecognition_Capability;
    public uint uiRecognition_AudioID;
    public uint uiRecognition_SceneID;
    public uint uiRecognition_GestureID;
    public uint uiRecognition_FacialID;
    public uint uiRecognition_MouthConf;
    public ulong uiRecognition_JudgeInfo1;
    public ulong uiRecognition_JudgeInfo2;
    public ulong uiRecognition_JudgeInfo3;
}

/// <summary>
/// Three uints fill bytes 0 to 11, and four padding bytes align uiPRX_Rec_HwInfoLow to 16. The two
/// ulongs end at 32, and the 129-element buffer adds 1032 bytes, for 1064 in total. The buffer is
/// inline, so the whole record moves as one contiguous block.
/// </summary>
public struct ASL_PRXRecorderData
{
    public uint uiPRX_Rec_Counter;
    public uint uiPRX_Rec_Reserved;
    public uint uiPRX_Rec_RecDataSize;
    public ulong uiPRX_Rec_HwInfoLow;
    public ulong uiPRX_Rec_HwInfoHigh;

    public unsafe fixed ulong uiPRX_Rec_RecData[129];
}
