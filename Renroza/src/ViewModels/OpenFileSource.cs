/*
 * Where an opened file comes from: new, library, local file or course.
 */
using System.Text.Json;
using Renroza.Core;
using Renroza.Services.User;
using Renroza.Services.DAL;

namespace Renroza.ViewModels;

public enum OpenFileSource { New, TabLibrary, LocalFile, Course }
