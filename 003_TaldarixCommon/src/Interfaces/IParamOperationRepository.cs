namespace Taldarix.Common.Interfaces
{
    public interface IParamOperationRepository : INormalizedDatabase
    {
        // Repository call to get the new operation's Id (primary key)
        void StartParamOperation(ParameterOperationContext context, string onDemandNote = "");

        // Repository call to get the current operation's Id (primary key)
        int Get_PK_CurrentOperation();
    }
}
