namespace melleVan.MiniMap
{
    /// <summary>
    /// One box of the mini-map as MiniMapItems keeps it: the value name (FullName, "[name]_range"),
    /// the name taken from it, and the stored address, group, description, master and master IP.
    /// </summary>
    public class MiniMapItem
    {
        public string FullName { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Group { get; set; }
        public string Desc { get; set; }
        public string Master { get; set; }
        public string MasterIP { get; set; }
    }
}
