/*
 * Turns a message text into a step; only the message constructor assigns a new ID.
 */
using System;

namespace Taldarix.Common
{
    public class PromptStep : Step
    {
        public string Message { get; set; } = "";

        public PromptStep()
        {
            
        }

        public PromptStep(string msg)
        { 
            ID = Guid.NewGuid();
            Message = msg;
        }
    }
}
