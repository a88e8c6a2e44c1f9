/*
 * Byte-sized enum naming the four kinds of structural tablature edits.
 */
using Renroza.ViewModels;

namespace Renroza.UndoRedo;

public enum TabStructureChangeType : byte { UpdateNumberOfBeats, DeleteBar, AddBar, PasteBar }
