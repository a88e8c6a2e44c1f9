/*
 * Holds one account notice: a name, a description and up to two actions, each a command with a
 * button label. The With methods wrap an async function in an AsyncCommand, store a null label as
 * empty text and return the same instance, so calls can be chained after the constructor.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renroza.ViewModels
{
    public class AccountNotification
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public ICommand? PrimaryCommand { get; set; }
        public ICommand? SecondaryCommand { get; set; }
        public string PrimaryCommandName { get; set; } = "";
        public string SecondaryCommandName { get; set; } = "";

        public AccountNotification(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public AccountNotification WithPrimaryCommand(string name, Func<Task> func)
        {
            PrimaryCommand = new AsyncCommand(func);
            PrimaryCommandName = name ?? "";
            return this;
        }

        public AccountNotification WithSecondaryCommand(string name, Func<Task> func)
        {
            SecondaryCommand = new AsyncCommand(func);
            SecondaryCommandName = name ?? "";
            return this;
        }
    }
}
