/*
 * Lists the two outcomes for a file that already exists: replace it or skip it.
 */
using Taldarix.Common;
using Taldarix.SonoLab.UI.ViewModels;


namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
	public enum FileCollisionAction
	{
		Replace,
		Skip
	}
}
