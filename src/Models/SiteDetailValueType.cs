namespace Bratevik.WebApi.Models
{
    using System;

    /// <summary>
    /// Which media types associated and applicable with flags defined in Site Detailed Values Table
    /// e.g. MediaTypesForAdPreview
    /// </summary>
    [Serializable]
    public enum SiteDetailValueType
    {
        /// <summary>
        /// Url and value for preview media
        /// </summary>
        AdPreviewMediaType = 1,

        /// <summary>
        /// Url and value for zip export media
        /// </summary>
        ZipExportMediaType = 2,         

        /// <summary>
        /// Url and Value for File export media
        /// </summary>
        PPTPDFImagesMediaType = 3,

        /// <summary>
        /// Url and value for download media
        /// </summary>
        DownloadsMediaTypes = 4,

        /// <summary>
        /// Url and Values flag for all media types
        /// </summary>
        AllMediaTypes = 5
    }
}
