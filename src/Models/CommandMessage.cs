/*
 * Command message with a name set at construction and an untyped parameter, which stays null
 * unless it is assigned.
 */
using System.Reflection;

namespace CyveLia.Models
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CommandMessage
    {
        public string Command { get; set; }
        public object Parameter { get; set; }

        public CommandMessage(string command)
        {
            Command = command;
        }
    }
}
