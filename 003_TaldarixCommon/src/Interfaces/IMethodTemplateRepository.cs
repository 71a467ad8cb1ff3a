/*
 * Extends the method repository with EnsureTemplateFiles, which takes no arguments and returns
 * nothing.
 */
namespace Taldarix.Common.Interfaces
{
    public interface IMethodTemplateRepository : IMethodRepository, IExists
    {
        #region Methods

        void EnsureTemplateFiles();

        #endregion
    }
}
