/*
 * Declares a static createModel taking input and output folder paths; calling it has no effect.
 */
namespace JALTAVIK
{
	internal class SpoonbillModel
	{
		public static void createModel(string inputFolder, string outputFolder)
		{
		}
	}
}
