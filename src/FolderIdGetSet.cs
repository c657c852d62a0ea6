/*
 * Holds a folder's name, path, identifiers, type and file list as plain settable properties.
 */
namespace BelsaNor
{
    class FolderIdGetSet
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Id { get; set; }
        public string StoreId { get; set; }
        public string Type { get; set; }
        public string RootID { get; set; }
        public string[] files { get; set; }
    }
}
