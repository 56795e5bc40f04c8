/*
 * Declares ASL_CSD_FLAG, an int-backed enum with values 0x01 and 0x03.
 */
using System.Runtime.CompilerServices;

namespace DalveMex;

internal enum ASL_CSD_FLAG : int
{
    eALS_EGISVISON_V1 = 0x01, /*ALS_Egisvison_V1*/
    eHPD_EGISVISON_V3 = 0x03  /*HPD_Egisvison_V3*/
}
