namespace MethodEditorGUI.ViewModels
{
    public static class PlateViewModelExtensionMethods
    {
        /// <summary>
        /// Puts the display flags (which fields are visible or enabled) back to those of a new plate view
        /// model, so the adapter of another instrument type starts from the same state; plate values are
        /// left to SetDefaults and the adapters' LoadPlate.
        /// </summary>
        public static void SetPropertiesToDefault(this PlateViewModel plateViewModel)
        {
            var defaults = new PlateViewModel();
            foreach (var property in typeof(PlateViewModel).GetProperties())
            {
                var name = property.Name;
                if (property.CanWrite && property.PropertyType == typeof(bool) && name.StartsWith("Is") &&
                    (name.EndsWith("Visible") || name.EndsWith("Enabled") || name == nameof(PlateViewModel.IsFreqHopping230)))
                {
                    property.SetValue(plateViewModel, property.GetValue(defaults));
                }
            }
        }
    }
}
