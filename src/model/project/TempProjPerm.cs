/*
 * Data carrier with two string properties, picreater and perm_type.
 */
using System;

namespace TorreLor.Client.model.project
{
    public class TempProjPerm
    {
        public String picreater { get; set; }
        public String perm_type { get; set; }
    }
}
