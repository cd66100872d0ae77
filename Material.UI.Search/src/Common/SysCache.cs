using System;

namespace Material.Common
{
    public class SysCache
    {
        /// <summary>
        /// Where searches go: 1 the material library (GlobalInfo.AppBaseUrl), 2 the store (GlobalInfo.BaseWebSiteUrl).
        /// </summary>
        public static Int32 CurrentSelectedType = 1;
    }
}
