/*
 * Lists measurement-load states; NeedsLoading returns true for every state except AlreadyLoaded,
 * the first member, whose value is zero.
 */
namespace Taldarix.SonoLab.History
{
  public enum LoadMeasurementsResult
  {
    AlreadyLoaded,
    NotLoaded_ToLoad,
    NotLoaded_NothingToLoad
  }

  public static class LoadMeasurementsResultExtensionMethods
  {
    public static bool NeedsLoading(this LoadMeasurementsResult measurementsResult)
    {
      return measurementsResult != 0;
    }
  }
}
