namespace Internal
{
    public struct CfgInstance
    {
        /// <summary>
        /// The name is kept with its numeric Id.
        /// </summary>
        public string Name;
        public int Id;

        public CfgInstance(string name, int id)
        {
            Name = name;
            Id = id;
        }
    }
}
