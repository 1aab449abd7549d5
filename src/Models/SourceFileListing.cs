/*
 * Describes one listing of source files, with its record number, virtual directory path, file
 * type, extension, file count and site id, each serialized under its own property name.
 */
using Bratevik.WebApi.Enums;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.Web;

namespace Bratevik.WebApi.Models
{
    [DataContract]
    [Serializable]
    public class SourceFileListing
    {
        [DataMember(Name = "RecordNumber")]
        public string RecordNumber { get; set; }

        [DataMember(Name = "VirtualDirectoryPath")]
        public string VirtualDirectoryPath { get; set; }

        [DataMember(Name = "FileType")]
        public string FileType { get; set; }

        [DataMember(Name = "Extension")]
        public string Extension { get; set; }

        /// <summary>
        /// A non-nullable int, so an unset count is zero.
        /// </summary>
        [DataMember(Name = "FileCount")]
        public int FileCount { get; set; }

        [DataMember(Name = "SiteId")]
        public int SiteId { get; set; }
    }
}
