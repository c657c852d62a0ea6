/*
 * Holds a path, a type and a file list as plain settable properties.
 */
namespace BelsaNor
{
    class FolderInfoForEMLMSG
    {
        public string Path { get; set; }
        public string Type { get; set; }
        public string[] files { get; set; }
    }
}
