// Stand-in for the CAD host's licence service, which the plug-ins ask before they let a licensed
// feature run (008's KmMain.IsKmLicensed and IsRfLicensed). The host's service checked a licence
// server; this stand-in grants no licence, for any feature. Compiled into the core.
namespace Pelvira.Engine
{
	public static class LicenceService
	{
		/// <summary>Asks for the licence of a feature: always refused.</summary>
		public static bool Request(string feature)
		{
			return false;
		}
	}
}
