/*
 * Prepares the output location for one alternative: it creates or empties the files
 * biomass_<alternative>.txt and SI_<alternative>.txt, then ensures the alternative folder and its
 * biomass subfolder exist.
 */
using System;
using System.IO;
using System.Windows.Forms;
using JALTAVIK;

namespace JALTAVIK
{
	class Biomass
	{
		public Biomass ()
		{
		}
		public static void createModel (string inputPath, string outputPath, string alternative, Date startDate, Date endDate)
		{
			// If either file cannot be opened, an ArgumentException is thrown before any folder is
			// created.
			try {
				StreamWriter sw = new StreamWriter (outputPath + "\\biomass_" + alternative + ".txt");
				StreamWriter sw2 = new StreamWriter (outputPath + "\\SI_" + alternative + ".txt");
				sw.Close ();
				sw2.Close ();
			} catch {
				throw new ArgumentException ("output path not valid");
			}
			if (!Directory.Exists (outputPath + "\\" + alternative)) {
				Directory.CreateDirectory (outputPath + "\\" + alternative);
			}
			if (!Directory.Exists (outputPath + "\\" + alternative + "\\biomass")) {
				Directory.CreateDirectory (outputPath + "\\" + alternative + "\\biomass");
			}
		}
	}
}
