using System;
using System.Collections;
using System.Collections.Generic;

namespace Material.Data
{
    /// <summary>
    /// The players of an activity with their codes, as rows of a table: one row per player, "title" the player
    /// id and "content" the player's codes (List&lt;String&gt;). FileName is the name the table is downloaded under.
    /// </summary>
    public class ActivityLoveRole
    {
        public List<Hashtable> RoleProperty = new List<Hashtable>();
        public String FileName;

        /// <param name="roleDetails">items with "playerId" and "cdkeys" (List&lt;String&gt;); null for none</param>
        public ActivityLoveRole(List<Hashtable> roleDetails)
        {
            if (roleDetails == null)
                return;
            foreach (Hashtable detail in roleDetails)
            {
                Hashtable row = new Hashtable();
                row.Add("title", detail["playerId"].ToString());
                row.Add("content", detail["cdkeys"]);
                RoleProperty.Add(row);
            }
        }
    }
}
