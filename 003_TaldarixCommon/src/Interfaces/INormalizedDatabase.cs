/*
 * Names a database table and its primary key, both as read-only strings.
 */
namespace Taldarix.Common.Interfaces
{
    public interface INormalizedDatabase
    {
        string TableName   { get; }
        string PrimaryKey  { get; }
    }
}
