namespace IXVEVO.Displays.DisplayHandler.Enumerator
{
    /// <summary>
    ///     The named values of the non continuous VCP codes (input source, colour preset, viewing modes, colour gamut).
    /// </summary>
    public enum SubVcpFunction
    {
        /// <summary>
        /// Values are implicit, counted from 0 in declaration order, so Default is 0 and an unset
        /// field reads as Default. Inserting or reordering a member changes the number of every
        /// later member. That matters wherever the number itself is stored or compared.
        /// </summary>
        Default, InputSelectAVone, InputSelectAVTwo, InputSelectDVIOne, InputSelectDVITwo,
        InputSelectCompositeVideoOne, InputSelectCompositeVideoTwo, InputSelectSVideoOne, InputSelectSVideoTwo,
        InputSelectTunerOne, InputSelectTunerTwo, InputSelectTunerThree, InputSelectComponentVideoOne,
        InputSelectComponentVideoTwo, InputSelectComponentVideoThree, InputSelectDisplayPortOne,
        InputSelectDisplayPortTwo, InputSelectHDMIOne, InputSelectHDMITwo, InputSelectUSBC1, InputSelectUSBC2,
        ScpsRGB, ScpDisplayNative, ScpFourK, ScpFiveK, ScpSixFiveK, ScpNineThreeK, ScpTenK, ScpElevenFiveK,
        ScpFirstUser, ScpSecondUser, ScpThirdUser, Reading, TrNight, TrDicom, TrDicom0, TrDicom2, Text, Custom,
        MovieorCinema, LegacyPhoto, LegacyGaming, LegacyHPEnhancePlus, LegacyLowBlueLight, LegacyReading,
        LegacyNight, LegacyTechnicolor, LegacyMultimedia, LegacyWarm, LegcyNeutralorStandard, LegcyCool, Full, sRGB,
        Rec709BT709, AdobeRGB, Rec601, DCIP3, Custom1, Custom2, Custom3, Custom4, Custom5, Custom6, Custom7, DCIM,
        FullNative, sRGBD65, BT709, AdobeRGBD65, BT601, P3D65, BT2020, EPD, sRGBD50, AdobeRGBD50, DICOM, SDRCustom1,
        SDRCustom2, SDRCustom3, SDRCustom4, SDRCustom5, SDRLowBlueLight, Night, Warm, Cool, Neutral, Standard,
        Gaming, Vivid, Movie, Cinema, Multimedia, Photo, HPEnhance, CustomRGB, DesignforwebsRGBD65,
        DesignforprintsRGBD50, PhotographyP3D65, HDvideoBT709, RetroGamingMode, ColorMatch, PQHDR10, HLG, UserCalib1,
        UserCalib2, UserCalib3, UserCalib4, UserCalib5, UserCalib6, UserCalib7, UserCalib8, UserCalib9, UserCalib10,
        UserCalib11, UserCalib12, UserCalib13, UserCalib14, UserCalib15, UserCalib16
    }
}
