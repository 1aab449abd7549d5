namespace Bratevik.WebApi.Enums
{
    using System.ComponentModel;

    /// <summary>
    /// FILE Type ENUM
    /// </summary>
    public enum FileTypeEnum
    {
        /// <summary>
        /// MPEG1 Type File (Same as MPEG2 Both are combined into "mpg")
        /// </summary>
        [Description("mpg")]
        MPEG1 = 1,

        /// <summary>
        /// MPEG2 Type File (Same as MPEG1 Both are combined into "mpg")
        /// </summary>
        [Description("mpg")]
        MPEG2 = 2,

        /// <summary>
        /// JPEG type file
        /// </summary>
        [Description("jpg")]
        JPEG = 3,

        /// <summary>
        /// Mp3 File
        /// </summary>
        [Description("mp3")]
        Mp3 = 4,

        /// <summary>
        /// Mp4 File
        /// </summary>
        [Description("mp4")]
        Mp4 = 56,

        /// <summary>
        /// RealPlayer High Quality File
        /// </summary>
        [Description("rm")]
        RealPlayerHighQuality = 5,

        /// <summary>
        /// RealPlayer Normal Quality File
        /// </summary>
        [Description("rm")]
        RealPlayerNormalQuality = 6,

        /// <summary>
        /// QT Quality File
        /// </summary>
        [Description("mov|qt")]
        QuicktimeHighQuality = 7,

        /// <summary>
        /// QT Quality File
        /// </summary>
        [Description("mov|qt")]
        QuicktimeNormalQuality = 8,

        /// <summary>
        /// ASF Quality File
        /// </summary>
        [Description("asf")]
        MediaPlayerHighQuality = 9,

        /// <summary>
        /// ASF Quality File
        /// </summary>
        [Description("asf")]
        MediaPlayerNormalQuality = 10,

        /// <summary>
        /// PDF File
        /// </summary>
        [Description("pdf")]
        PDF = 11,

        /// <summary>
        /// Media Backup (NTSC) File
        /// </summary>
        NtscBackupMPEG = 12,

        /// <summary>
        /// Internet Media File
        /// </summary>
        [Description("swf|jpg|gif|png")]
        InternetMedia = 13,

        /// <summary>
        /// UnknownType has no Description attribute, as with NtscBackupMPEG, GenericPreview and the
        /// Fenrotor and Dalnedex members, so no extension string can be read for it. All numbers
        /// are set explicitly and are not in declaration order: Mp4 is 56 although it sits next to
        /// Mp4 at 4, and 25 to 48 are unused. Keep every existing value fixed when adding members.
        /// Several members share one Description, such as MPEG1 and MPEG2 both being "mpg", so an
        /// extension cannot be mapped back to a single member.
        /// </summary>
        UnknownType = 14,

        /// <summary>
        /// ASF Quality File
        /// </summary>
        FenrotorMediaPlayerHighQuality = 15,

        /// <summary>
        /// ASF Quality File
        /// </summary>
        FenrotorMediaPlayerNormalQuality = 16,

        /// <summary>
        /// Press thumbnail
        /// </summary>
        [Description("jpg")]
        VirtPubPressThumbnail = 17,

        /// <summary>
        /// StoryBoard File Type
        /// </summary>
        [Description("mov|qt")]
        StoryBoardJPEG = 18,

        /// <summary>
        /// HTML Format
        /// </summary>
        [Description("html")]
        Htmp = 19,

        /// <summary>
        /// Thumbnail - Obsolete
        /// </summary>
        [Description("jpg")]
        Thumbnail = 20,

        /// <summary>
        /// StoryBoard Pdfs
        /// </summary>
        [Description("pdf")]
        StoryBoardPDF = 21,

        /// <summary>
        /// TranScripts Pdfs
        /// </summary>
        [Description("pdf")]
        TranScriptsPDF = 22,

        /// <summary>
        /// Anything and everything
        /// </summary>
        GenericPreview = 23,

        /// <summary>
        /// Storyboard Zip
        /// </summary>
        [Description("zip")]
        StoryboardZip = 24,

        /// <summary>
        /// Flash Video High Quality File
        /// </summary>
        DalnedexFlashVideoHighQuality = 49,

        /// <summary>
        /// Flash Video Normal Quality File
        /// </summary>
        DalnedexFlashVideoNormalQuality = 50,

        /// <summary>
        /// Flash General QF Quality File
        /// </summary>
        [Description("flv")]
        FlashGeneralHighQuality = 53,

        /// <summary>
        /// Flash General QF Quality File
        /// </summary>
        [Description("flv")]
        FlashGeneralNormalQuality = 54,
    }
}
