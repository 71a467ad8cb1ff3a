/*
 * One read-write string, PromptMessage, for types that carry a prompt.
 */
namespace Taldarix.Common
{
    public interface IPromptMessage
    {
        string PromptMessage { get; set; }
    }
}
