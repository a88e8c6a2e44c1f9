/*
 * Defines the three outcomes of a handpan save and a form holding an editable list of scale names.
 */
using System.Collections.Generic;
using Renroza.Services.DAL;

namespace Renroza.Services.Handpan;

public enum HandpanSaveResult { Saved, AlreadyExists, Error }

public interface ICatalogHandpanForm
{
    List<string> Scales { get; set; }
}
