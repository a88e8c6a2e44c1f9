/*
 * The four ways a filter list can be laid out.
 */
using System.Text.Json;
using Renroza.Core;
using Renroza.Services.DAL;

namespace Renroza.Views;

public enum FilterLayout { List, Card, Tag, Difficulty }
