// Stand-in for the SharePoint farm that hosts the web part: SharePoint itself cannot run here.
// It holds only what the web part reads, the local farm and its build version, and stands for a
// SharePoint Server 2016 farm.
namespace Microsoft.SharePoint.Administration
{
    using System;

    public class SPFarm
    {
        private static readonly SPFarm local = new SPFarm();

        public static SPFarm Local
        {
            get { return local; }
        }

        public Version BuildVersion
        {
            get { return new Version(16, 0, 4351, 1000); }
        }
    }
}
