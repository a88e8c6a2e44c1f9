/*
 * The three top-level contents: authentication, home or the tablature editor.
 */
using Renroza.Core;

namespace Renroza.ViewModels;

public enum MainContent { Authentication, Home, TablatureEditor }
