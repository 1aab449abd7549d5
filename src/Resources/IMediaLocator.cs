namespace Bratevik.WebApi.Resources
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Interface IMediaLocator
    /// </summary>
    public interface IMediaLocator
    {
        /// <summary>
        /// This is the overload method with default setting. To Override some settings/properties then use the general method
        /// </summary>
        /// <param name="sSystem">This is "Celtic" or "GPM" string</param>
        /// <param name="sType">This comes from the iType field in the ss_file table</param>
        /// <param name="sID">This comes from the iID field in the ss_file table</param>
        /// <param name="sUserPrefix">An idenitifer to identify the type of media directory path strucutre</param>
        /// <param name="sUserSuffix">An idenitifer to identify the suffix that will be appended to the name of the file</param>
        /// <param name="sOverrideExtension">The extension that you would need e.g jpg,pdf,mp4</param>
        /// <returns>Returns File paths</returns>
        /// <param name="sSubstitutions">The substitutions.</param>
        Tuple<string, string> GetSavePath(
            string sSystem,
            string sType,
            string sID,
            string sUserPrefix,
            string sUserSuffix,
            string sOverrideExtension,
            List<string> sSubstitutions);
    }
}
