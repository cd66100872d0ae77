using System;

namespace Material.Data
{
    /// <summary>A category of the material store (its id, e.g. "half", "background", "se", "bgm").</summary>
    public class Category
    {
        public String ID { get; set; }
    }
}
