/*
 * Names the save file formats with explicit integer values that are not contiguous. The values 5,
 * 9, 11 and 20 to 24 are skipped.
 */
namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Describes the file format Photoshop should use to save the file.
    public enum SaveDocumentType
    {
        PhotoshopSave = 1,
        BMPSave = 2,
        CompuServeGIFSave = 3,
        PhotoshopEPSSave = 4,
        JPEGSave = 6,
        PCXSave = 7,
        PhotoshopPDFSave = 8,
        PICTFileFormatSave = 10,
        PixarSave = 12,
        PNGSave = 13,
        RawSave = 14,
        ScitexCTSave = 15,
        TargaSave = 16,
        TIFFSave = 17,
        PhotoshopDCS_1Save = 18,
        PhotoshopDCS_2Save = 19,
        /// <summary>
        /// The numbering resumes at 25 after 19, so a new member needs a number that is not already
        /// used.
        /// </summary>
        AliasPIXSave = 25,
        ElectricImageSave = 26,
        PortableBitmapSave = 27,
        WavefrontRLASave = 28,
        SGIRGBSave = 29,
        SoftImageSave = 30,
        WirelessBitmapSave = 31
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
