/*
 * Reads the "InfoRtf" string from the resources tied to this type.
 */
using System.Resources;

namespace Viewer.Wizard
{
	public class CreatePatchResource
	{
		static ResourceManager manager = new ResourceManager(typeof(CreatePatchResource));
		
		public static string GetInfoRtf() {
			return manager.GetString("InfoRtf");
		}
	}
}
