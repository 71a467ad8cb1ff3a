/*
 * Holds one key and value read from a settings file; the key is trimmed of surrounding whitespace
 * when set, and null stays null.
 */
using System;

namespace Taldarix.Common
{
    public class ConfigSetting
    {
        private string _key;

        public string Key
        {
            get { return _key; }
            set
            {
                if (value != null)
                    _key = value.Trim();
                else
                    _key = null;
            }
        }

        public string Value { get; set; }
    }
}
