/*
 * Builds the text for an auto-save restore dialog. The report constructor writes one "- name" line
 * per restored item into Restored. The design subclass passes that constructor a fixed three-item
 * report, one item with a long name.
 */
using System.Collections.Generic;
using System.Text;
using Renroza.Services;

namespace Renroza.ViewModels
{
    public class AutoSaveDialog : IDialogContent
    {
        public string Restored { get; set; }

        public AutoSaveDialog()
        {
        }

        public AutoSaveDialog(AutoSaveReport report)
        {
            var sb = new StringBuilder();

            // AppendLine ends each entry with Environment.NewLine, so items A and B give "- A",
            // newline, "- B", newline; an empty Items list leaves Restored as an empty string.
            foreach (var item in report.Items)
            {
                sb.AppendLine($"- {item.FileName}");
            }

            Restored = sb.ToString();
        }
    }

    public class DesignAutoSaveDialog : AutoSaveDialog
    {
        public DesignAutoSaveDialog()
            : base(new AutoSaveReport { Items = new List<AutoSaveItem> { new AutoSaveItem() { FileName = "File 1" }, new AutoSaveItem() { FileName = "File 2" }, new AutoSaveItem() { FileName = "File 3 with a very very very very very very long name" } } })
        {
        }
    }
}
