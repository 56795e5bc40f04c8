using System.Runtime.InteropServices;
using System.Text;

namespace Text
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringTable
    {

        internal static byte[] EncodedBytes;

        internal static string[] Cache;

        private static string Decode(int index, int offset, int count)
        {
            string value = Encoding.UTF8.GetString(EncodedBytes, offset, count);
            Cache[index] = value;
            return value;
        }

        public static string GetString0() => Cache[0] ?? Decode(0, 0, 17);

        public static string GetString1() => Cache[1] ?? Decode(1, 17, 3);

        public static string GetString2() => Cache[2] ?? Decode(2, 20, 10);

        public static string GetString3() => Cache[3] ?? Decode(3, 30, 11);

        public static string GetString4() => Cache[4] ?? Decode(4, 41, 13);

        public static string GetString5() => Cache[5] ?? Decode(5, 54, 14);

        public static string GetString6() => Cache[6] ?? Decode(6, 68, 22);

        public static string GetString7() => Cache[7] ?? Decode(7, 90, 26);

        public static string GetString8() => Cache[8] ?? Decode(8, 116, 50);

        public static string GetString9() => Cache[9] ?? Decode(9, 166, 9);

        public static string GetString10() => Cache[10] ?? Decode(10, 175, 46);

        public static string GetString11() => Cache[11] ?? Decode(11, 221, 31);

        public static string GetString12() => Cache[12] ?? Decode(12, 252, 39);

        public static string GetString13() => Cache[13] ?? Decode(13, 291, 62);

        public static string GetString14() => Cache[14] ?? Decode(14, 353, 36);

        public static string GetString15() => Cache[15] ?? Decode(15, 389, 44);

        public static string GetString16() => Cache[16] ?? Decode(16, 433, 38);

        public static string GetString17() => Cache[17] ?? Decode(17, 471, 35);

        public static string GetString18() => Cache[18] ?? Decode(18, 506, 12);

        public static string GetString19() => Cache[19] ?? Decode(19, 518, 12);

        public static string GetString20() => Cache[20] ?? Decode(20, 530, 11);

        public static string GetString21() => Cache[21] ?? Decode(21, 541, 6);

        public static string GetString22() => Cache[22] ?? Decode(22, 547, 26);

        public static string GetString23() => Cache[23] ?? Decode(23, 573, 22);

        public static string GetString24() => Cache[24] ?? Decode(24, 595, 55);

        public static string GetString25() => Cache[25] ?? Decode(25, 650, 35);

        public static string GetString26() => Cache[26] ?? Decode(26, 685, 7);

        public static string GetString27() => Cache[27] ?? Decode(27, 692, 14);

        public static string GetString28() => Cache[28] ?? Decode(28, 706, 3);

        public static string GetString29() => Cache[29] ?? Decode(29, 709, 1);

        public static string GetString30() => Cache[30] ?? Decode(30, 710, 21);

        public static string GetString31() => Cache[31] ?? Decode(31, 731, 52);

        static StringTable()
        {
            Cache = new string[32];
            EncodedBytes = new byte[]
            {
               211, 210, 209, 208, 227, 226, 200, 201, 133, 247, 135, 233, 238, 202,
               201, 214, 201, 138, 150, 137, 238, 252, 241, 226, 225, 246, 254, 226,
               249, 229, 228, 246, 199, 212, 203, 193, 207, 221, 203, 200, 208, 199,
               212, 222, 214, 196, 201, 218, 201, 222, 214, 202, 209, 205, 216, 201,
               205, 195, 211, 220, 201, 212, 220, 212, 184, 172, 173, 187, 186, 174,
               204, 185, 135, 143, 133, 140, 131, 147, 150, 156, 218, 184, 151, 149,
               146, 154, 159, 137, 157, 129, 172, 181, 151, 131, 149, 182, 165, 167,
               164, 172, 173, 187, 165, 162, 172, 142, 161, 175, 167, 160, 161, 183,
               244, 191, 180, 181, 142, 179, 185, 188, 161, 182, 240, 162, 179, 163,
               244, 155, 69, 95, 65, 79, 87, 106, 90, 72, 76, 87, 0, 67, 67, 65, 75,
               87, 95, 27, 108, 92, 82, 90, 81, 88, 70, 65, 73, 17, 85, 88, 88, 89,
               111, 104, 124, 96, 97, 97, 88, 104, 97, 107, 80, 116, 106, 116, 97, 70,
               32, 71, 72, 107, 113, 120, 110, 124, 127, 87, 113, 101, 119, 75, 92, 69,
               54, 63, 13, 5, 11, 2, 9, 25, 16, 26, 36, 0, 18, 6, 39, 10, 22, 23, 29,
               26, 10, 16, 14, 33, 62, 28, 23, 2, 42, 52, 78, 41, 26, 57, 39, 46, 60,
               46, 33, 9, 35, 55, 33, 29, 14, 23, 24, 0, 34, 47, 61, 43, 48, 62, 48,
               28, 34, 35, 35, 13, 2, 22, 116, 34, 216, 202, 216, 217, 203, 221, 140,
               222, 214, 194, 210, 213, 134, 247, 231, 232, 154, 216, 215, 213, 210,
               218, 223, 201, 219, 220, 222, 145, 197, 194, 215, 214, 239, 248, 251,
               221, 207, 175, 251, 255, 227, 243, 240, 228, 244, 167, 247, 241, 251,
               233, 236, 185, 206, 220, 209, 189, 241, 252, 252, 253, 243, 244, 224,
               252, 133, 133, 200, 143, 143, 134, 128, 195, 194, 173, 133, 132, 130,
               199, 144, 138, 218, 142, 136, 158, 140, 158, 152, 152, 210, 149, 153,
               131, 155, 128, 149, 135, 175, 159, 137, 233, 185, 189, 173, 189, 178,
               166, 178, 225, 181, 179, 165, 183, 174, 251, 136, 154, 147, 255, 191,
               178, 190, 191, 181, 178, 162, 190, 187, 187, 10, 77, 73, 64, 66, 108,
               89, 95, 80, 70, 78, 85, 6, 67, 65, 83, 83, 88, 93, 25, 90, 80, 28, 83,
               93, 71, 16, 66, 67, 71, 68, 90, 120, 127, 40, 89, 77, 66, 44, 110, 109,
               111, 108, 100, 101, 115, 109, 106, 116, 79, 89, 57, 105, 109, 125, 109,
               98, 118, 98, 49, 101, 99, 123, 101, 74, 59, 43, 36, 78, 12, 3, 1, 14,
               6, 3, 21, 15, 8, 10, 69, 9, 14, 27, 26, 27, 12, 15, 41, 51, 83, 7, 3,
               23, 7, 4, 16, 56, 107, 59, 61, 33, 63, 108, 29, 1, 14, 96, 34, 41, 43,
               40, 32, 57, 47, 49, 54, 48, 127, 58, 60, 59, 63, 4, 16, 118, 32, 38,
               52, 218, 219, 205, 219, 142, 135, 133, 141, 237, 205, 227, 206, 203,
               215, 200, 192, 206, 222, 145, 153, 241, 209, 249, 207, 192, 220, 194,
               139, 150, 128, 132, 133, 186, 165, 185, 221, 207, 175, 251, 255, 227,
               243, 240, 228, 244, 167, 231, 228, 246, 247, 250, 248, 253, 244, 188,
               249, 243, 231, 241, 171, 182, 195, 241, 249, 143, 134, 141, 157, 156,
               150, 168, 140, 150, 130, 163, 142, 138, 139, 129, 134, 142, 148, 138,
               186, 140, 154, 157, 137, 151, 211, 163, 136, 155, 149, 155, 153, 163,
               168, 232, 165, 167, 161, 167, 237, 164, 162, 169, 173, 252, 231, 151,
               170, 175, 169, 187, 188, 254, 185, 179, 177, 182, 182, 162, 241, 178,
               184, 177, 166, 10, 69, 71, 93, 14, 74, 84, 68, 81, 87, 99, 83, 67, 70,
               80, 64, 26, 104, 65, 84, 92, 80, 80, 84, 81, 19, 92, 88, 88, 92, 20,
               101, 107, 121, 109, 103, 122, 47, 106, 98, 110, 103, 101, 115, 60, 100,
               105, 97, 52, 126, 96, 124, 49, 124, 60, 112, 121, 127, 121, 127, 125,
               55, 59, 81, 74, 73, 74, 73, 76, 77, 47, 31, 7, 2, 20, 4, 70, 52, 29, 8,
               24, 20, 20, 16, 29, 95, 16, 20, 28, 24, 74, 48, 24, 87, 17, 7, 56, 36,
               58, 105, 33, 44, 47, 56, 48, 49, 37, 37, 102, 48, 44, 44, 54, 62, 120,
               58, 44, 58, 61, 41, 59, 61, 55, 113, 34, 63, 49, 117, 217, 210, 197,
               203, 193, 195, 197, 206, 130, 207, 201, 207, 205, 157, 132
            };
            for (int index = 0; index < EncodedBytes.Length; index++)
            {
                EncodedBytes[index] = (byte)(EncodedBytes[index] ^ index ^ 170);
            }
        }
    }
}
