/*
 * Lists the task commands, each tagged with a distinct one-letter Description.
 */
using System.ComponentModel;

namespace Taldarix.Common.Interfaces;

public enum TaskCommand
{
    [Description("r")]
    Run,
    [Description("e")]
    End,
    [Description("a")]
    Abort,
    [Description("p")]
    Pause,
    [Description("u")]
    Resume
}
