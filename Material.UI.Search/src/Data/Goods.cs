using System;

namespace Material.Data
{
    /// <summary>One goods item found by a search of the material library.</summary>
    public class Goods
    {
        public String Name { get; set; }
    }
}
