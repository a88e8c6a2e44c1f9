// Stand-in for the online service's tab library (api/tablatures/...): the published tablatures and
// the submissions waiting for a review, kept in memory with their .pan files in the blob store.
// Search (text, filters, facets, sort, pages), the discover page, artists and authors lists,
// get, download (a blob URL; non-free tabs need premium), likes (one per user), publishing
// (premium; a submission that an administrator accepts or rejects, each decision notified to the
// author), update, unpublish, the author's own tabs and counts. A test-only route puts tabs in
// the store.

using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Renroza.Core;
using Renroza.Core.TabLibrary;

namespace Renroza.ApiServer;

public static class LibraryRoutes
{
    /// <summary>
    /// Each server instance (each test's) keeps its own library.
    /// </summary>
    public static void MapLibrary(this WebApplication app) => new LibraryStore().Map(app);

    public class TestTablature
    {
        public PublishedTablatureDto Tablature { get; set; } = new();
        public string? FileBase64 { get; set; }
    }
}

internal class LibraryStore
{
    public const int TablaturesPageSize = 20;
    public const int FiltersPageSize = 40;
    private const int DiscoverRowSize = 10;

    private readonly object _lock = new();
    private readonly Dictionary<string, StoredTab> _tabs = new();
    /// <summary>
    /// Decisions taken on each user's submissions (for the history count).
    /// </summary>
    private readonly Dictionary<string, int> _decisions = new();

    private class StoredTab
    {
        public required PublishedTablatureDto Dto;
        public string? BlobKey;
        public HashSet<string> LikedBy = new();
        public string SubmitterEmail = "";
        public string SubmitterLocale = "";
    }

    private static readonly JsonSerializerOptions _json = new(JsonSerializerDefaults.Web);

    public void Map(WebApplication app)
    {
        // ---------- Search ----------

        app.MapGet("api/tablatures/search/home", (HttpContext http, Accounts accounts) =>
        {
            var user = accounts.GetUser(http);
            lock (_lock)
                return Results.Ok(BuildHome(user?.Id));
        });

        app.MapPost("api/tablatures/search/tabs", (HttpContext http, Accounts accounts, TablatureSearchParams searchParams) =>
        {
            var user = accounts.GetUser(http);
            lock (_lock)
                return Results.Ok(Search(Published(), searchParams, user?.Id, searchParams.IncludeFacets));
        });

        app.MapPost("api/tablatures/search/filters", (FilterSearchParams searchParams) =>
        {
            lock (_lock)
            {
                var filters = GroupFilters(Published(), searchParams.FilterType);
                if (filters == null)
                    return Results.BadRequest();
                var sorted = SortFilters(filters, searchParams.SortOption).ToList();
                return Results.Ok(new FilterSearchResults
                {
                    Results = sorted.Skip(Math.Max(0, searchParams.PageIndex) * FiltersPageSize).Take(FiltersPageSize).ToList(),
                    TotalCount = sorted.Count,
                    PageSize = FiltersPageSize
                });
            }
        });

        // ---------- One tablature ----------

        app.MapGet("api/tablatures/{id}/get", (string id, HttpContext http, Accounts accounts) =>
        {
            var user = accounts.GetUser(http);
            lock (_lock)
            {
                if (!_tabs.TryGetValue(id, out var tab) || !CanSee(tab, user))
                    return Results.NotFound();
                return Results.Ok(ToDto(tab, user?.Id));
            }
        });

        app.MapGet("api/tablatures/{id}/download", (string id, HttpContext http, Accounts accounts, BlobStore blobs) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();
            lock (_lock)
            {
                if (!_tabs.TryGetValue(id, out var tab) || !CanSee(tab, user) || tab.BlobKey == null)
                    return Results.NotFound();
                // Free tabs, the author's own and an administrator's downloads need no plan.
                if (!tab.Dto.IsFree && tab.Dto.AuthorId != user.Id && user.Role != UserRole.Admin && !Accounts.HasActivePlan(user))
                    return Results.Json("tabLibrary", statusCode: StatusCodes.Status402PaymentRequired);
                tab.Dto.Views++;
                return Results.Ok(blobs.GetDownloadUrl(http, tab.BlobKey));
            }
        });

        app.MapPost("api/tablatures/{tablatureId}/like", (string tablatureId, HttpContext http, Accounts accounts, LikeTablatureRequest request) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();
            lock (_lock)
            {
                if (!_tabs.TryGetValue(tablatureId, out var tab) || !CanSee(tab, user))
                    return Results.NotFound();
                // An explicit state, not a toggle: liking twice still counts once.
                if (request.IsLikedByMe)
                    tab.LikedBy.Add(user.Id);
                else
                    tab.LikedBy.Remove(user.Id);
                tab.Dto.Likes = tab.LikedBy.Count;
                return Results.NoContent();
            }
        });

        // ---------- Publishing ----------

        app.MapPost("api/tablatures/upload", async (HttpContext http, Accounts accounts, BlobStore blobs, NotificationCenter notifications) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();
            bool isAdmin = user.Role == UserRole.Admin;
            if (!isAdmin && !Accounts.HasActivePlan(user))
                return Results.Json("publish", statusCode: StatusCodes.Status402PaymentRequired);

            var (form, file) = await ReadFormAsync<TablatureUploadForm>(http);
            var errors = TablatureUploadValidator.GetErrors(form, isAdmin);
            if (file == null)
                errors.Add(TablatureUploadError.FileRequired);
            PanFile? panFile = null;
            if (file != null && PanFileReader.ReadFromBytes(file) is { IsSuccess: true } read)
                panFile = read.Value;
            else if (file != null)
                errors.Add(TablatureUploadError.FileRequired);
            if (errors.Count > 0)
                return Results.BadRequest(errors);

            var dto = new PublishedTablatureDto
            {
                Id = Guid.NewGuid().ToString(),
                Author = string.IsNullOrEmpty(user.Username) ? user.Email : user.Username,
                AuthorId = user.Id,
                IsOfficialTab = isAdmin,
                CreatedAt = DateTime.UtcNow,
                IsVisible = true,
                // An administrator's tab is published at once; anyone else's waits for a review.
                IsPendingValidation = !isAdmin
            };
            var tab = new StoredTab { Dto = dto, SubmitterEmail = user.Email, SubmitterLocale = http.Request.Headers.AcceptLanguage.ToString() };
            Apply(tab.Dto, form!, isAdmin);
            SetContent(tab, file!, panFile!, blobs);

            lock (_lock)
                _tabs[dto.Id] = tab;

            if (!isAdmin)
                NotifyAdmins(notifications, accounts, ENotificationType.User_TablatureSubmitted,
                    new TablatureSubmittedNotification { TablatureId = dto.Id, Title = dto.Title, Artist = dto.Artist, UserEmail = user.Email, UserName = dto.Author, Locale = tab.SubmitterLocale });
            else
                notifications.RaiseGlobal(ENotificationType.Global_NewTablaturePublished, new TablaturePublishedNotification { TablatureId = dto.Id });

            return Results.Ok(new TablatureUploadResponse
            {
                Tablature = ToDto(tab, user.Id),
                Notification = new NotificationToastDto
                {
                    Type = NotificationCardType.Success,
                    Title = dto.Title,
                    Message = isAdmin ? "Your tablature is published." : "Your tablature was submitted. It will appear in the library once it has been reviewed."
                }
            });
        });

        app.MapPost("api/tablatures/update", async (HttpContext http, Accounts accounts, BlobStore blobs, NotificationCenter notifications) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();
            bool isAdmin = user.Role == UserRole.Admin;
            if (!isAdmin && !Accounts.HasActivePlan(user))
                return Results.Json("publish", statusCode: StatusCodes.Status402PaymentRequired);

            var (form, file) = await ReadFormAsync<TablatureUploadForm>(http);
            if (form?.Id == null)
                return Results.BadRequest(new List<TablatureUploadError> { TablatureUploadError.MetadataRequired });
            PanFile? panFile = null;
            if (file != null)
            {
                if (PanFileReader.ReadFromBytes(file) is not { IsSuccess: true } read)
                    return Results.BadRequest(new List<TablatureUploadError> { TablatureUploadError.FileRequired });
                panFile = read.Value;
            }

            StoredTab? tab;
            lock (_lock)
                _tabs.TryGetValue(form.Id, out tab);
            if (tab == null)
                return Results.NotFound();
            if (!isAdmin && tab.Dto.AuthorId != user.Id)
                return Results.StatusCode(StatusCodes.Status403Forbidden);

            if (form.UpdateMetadata)
            {
                var errors = TablatureUploadValidator.GetErrors(form, isAdmin);
                if (errors.Count > 0)
                    return Results.BadRequest(errors);
            }

            lock (_lock)
            {
                if (form.UpdateMetadata)
                    Apply(tab.Dto, form, isAdmin);
                if (file != null)
                    SetContent(tab, file, panFile!, blobs);
            }

            // The reviewers hear about changes the authors make to published tabs.
            if (!isAdmin && !tab.Dto.IsPendingValidation)
                NotifyAdmins(notifications, accounts, ENotificationType.User_TablatureUpdated,
                    new TablatureUpdatedNotification { TablatureId = tab.Dto.Id, Title = tab.Dto.Title, Artist = tab.Dto.Artist, UserEmail = user.Email, UserName = tab.Dto.Author, FileWasUpdated = file != null });

            // LikedByMe is left unset, as the client expects.
            return Results.Ok(ToDto(tab, null));
        });

        app.MapDelete("api/tablatures/{id}/delete", (string id, HttpContext http, Accounts accounts, NotificationCenter notifications) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();
            StoredTab? tab;
            lock (_lock)
            {
                if (!_tabs.TryGetValue(id, out tab))
                    return Results.NotFound();
                if (user.Role != UserRole.Admin && tab.Dto.AuthorId != user.Id)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                _tabs.Remove(id);
            }
            if (user.Role != UserRole.Admin)
                NotifyAdmins(notifications, accounts, ENotificationType.User_TablatureDeleted,
                    new TablatureDeletedNotification { TablatureId = id, Title = tab.Dto.Title, Artist = tab.Dto.Artist, UserEmail = user.Email, UserName = tab.Dto.Author });
            return Results.NoContent();
        });

        app.MapPost("api/tablatures/accept-submission", async (HttpContext http, Accounts accounts, BlobStore blobs, NotificationCenter notifications) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();
            if (user.Role != UserRole.Admin)
                return Results.StatusCode(StatusCodes.Status403Forbidden);

            var (form, file) = await ReadFormAsync<TablatureUploadForm>(http);
            if (form?.Id == null)
                return Results.BadRequest(new List<TablatureUploadError> { TablatureUploadError.MetadataRequired });
            var errors = TablatureUploadValidator.GetErrors(form, true);
            if (errors.Count > 0)
                return Results.BadRequest(errors);
            PanFile? panFile = null;
            if (file != null)
            {
                if (PanFileReader.ReadFromBytes(file) is not { IsSuccess: true } read)
                    return Results.BadRequest(new List<TablatureUploadError> { TablatureUploadError.FileRequired });
                panFile = read.Value;
            }
            var message = http.Request.Form["message"].ToString();

            StoredTab? tab;
            lock (_lock)
            {
                if (!_tabs.TryGetValue(form.Id, out tab) || !tab.Dto.IsPendingValidation)
                    return Results.NotFound();
                Apply(tab.Dto, form, true);
                if (file != null)
                    SetContent(tab, file, panFile!, blobs);
                tab.Dto.IsPendingValidation = false;
                tab.Dto.CreatedAt = DateTime.UtcNow;
                _decisions[tab.Dto.AuthorId] = _decisions.GetValueOrDefault(tab.Dto.AuthorId) + 1;
            }

            notifications.Raise(tab.Dto.AuthorId, ENotificationType.User_TablatureSubmissionAccepted,
                new SubmissionStatusChangedNotification { TablatureId = tab.Dto.Id, Title = tab.Dto.Title, Artist = tab.Dto.Artist, Scale = tab.Dto.Scale, Message = message });
            notifications.RaiseGlobal(ENotificationType.Global_NewTablaturePublished, new TablaturePublishedNotification { TablatureId = tab.Dto.Id });
            return Results.NoContent();
        });

        app.MapPost("api/tablatures/reject-submission", (HttpContext http, Accounts accounts, NotificationCenter notifications, RejectTablatureSubmissionDto request) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();
            if (user.Role != UserRole.Admin)
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            StoredTab? tab;
            lock (_lock)
            {
                if (!_tabs.TryGetValue(request.TablatureId, out tab) || !tab.Dto.IsPendingValidation)
                    return Results.NotFound();
                // A rejected submission leaves the store; the author keeps the file in My Tabs.
                _tabs.Remove(request.TablatureId);
                _decisions[tab.Dto.AuthorId] = _decisions.GetValueOrDefault(tab.Dto.AuthorId) + 1;
            }
            notifications.Raise(tab.Dto.AuthorId, ENotificationType.User_TablatureSubmissionRejected,
                new SubmissionStatusChangedNotification { TablatureId = tab.Dto.Id, Title = tab.Dto.Title, Artist = tab.Dto.Artist, Scale = tab.Dto.Scale, Message = request.Message });
            return Results.NoContent();
        });

        app.MapGet("api/tablatures/get-scale-filters", () =>
        {
            lock (_lock)
                return Results.Ok(_tabs.Values.Select(t => t.Dto.ScaleFilter).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct(StringComparer.OrdinalIgnoreCase).Order().ToList());
        });

        // ---------- The author's own tabs ----------

        app.MapGet("api/tablatures/user-data", (HttpContext http, Accounts accounts) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();
            lock (_lock)
            {
                return Results.Ok(new UserPublishedTabsResponse
                {
                    PendingSubmissions = _tabs.Values.Where(t => t.Dto.AuthorId == user.Id && t.Dto.IsPendingValidation)
                        .OrderByDescending(t => t.Dto.CreatedAt).Select(t => ToDto(t, user.Id)).ToList(),
                    SubmissionHistoryCount = _decisions.GetValueOrDefault(user.Id)
                });
            }
        });

        app.MapPost("api/tablatures/user-published-tabs", (HttpContext http, Accounts accounts, TablatureSearchParams searchParams) =>
        {
            if (accounts.GetUser(http) is not UserModel user)
                return Results.Unauthorized();
            lock (_lock)
                return Results.Ok(Search(_tabs.Values.Where(t => t.Dto.AuthorId == user.Id && !t.Dto.IsPendingValidation), searchParams, user.Id, false));
        });

        app.MapGet("api/tablatures/count/{userId}", (string userId) =>
        {
            lock (_lock)
                return Results.Ok(_tabs.Values.Count(t => t.Dto.AuthorId == userId));
        });

        app.MapGet("api/tablatures/count", () =>
        {
            lock (_lock)
                return Results.Ok(Published().Count());
        });

        app.MapGet("api/tablatures/free/count", () =>
        {
            lock (_lock)
                return Results.Ok(Published().Count(t => t.Dto.IsFree));
        });

        // ---------- For tests ----------

        // Puts published tabs in the store, each with its .pan file (base64), as if accepted.
        app.MapPost("api/test/tablatures", (HttpContext http, BlobStore blobs, List<LibraryRoutes.TestTablature> seeds) =>
        {
            var ids = new List<string>();
            lock (_lock)
            {
                foreach (var seed in seeds)
                {
                    var dto = seed.Tablature;
                    if (string.IsNullOrEmpty(dto.Id))
                        dto.Id = Guid.NewGuid().ToString();
                    if (dto.CreatedAt == default)
                        dto.CreatedAt = DateTime.UtcNow;
                    var tab = new StoredTab { Dto = dto };
                    if (!string.IsNullOrEmpty(seed.FileBase64))
                    {
                        var bytes = Convert.FromBase64String(seed.FileBase64);
                        var read = PanFileReader.ReadFromBytes(bytes);
                        if (!read.IsSuccess)
                            return Results.BadRequest(read.Error);
                        SetContent(tab, bytes, read.Value, blobs);
                    }
                    _tabs[dto.Id] = tab;
                    ids.Add(dto.Id);
                }
            }
            return Results.Ok(ids);
        });
    }

    // ---------- Store ----------

    private IEnumerable<StoredTab> Published() => _tabs.Values.Where(t => !t.Dto.IsPendingValidation && t.Dto.IsVisible);

    private static bool CanSee(StoredTab tab, UserModel? user) =>
        (!tab.Dto.IsPendingValidation && tab.Dto.IsVisible)
        || (user != null && (user.Role == UserRole.Admin || user.Id == tab.Dto.AuthorId));

    private static PublishedTablatureDto ToDto(StoredTab tab, string? userId)
    {
        var json = JsonSerializer.Serialize(tab.Dto, _json);
        var dto = JsonSerializer.Deserialize<PublishedTablatureDto>(json, _json)!;
        dto.Likes = tab.LikedBy.Count;
        dto.LikedByMe = userId != null && tab.LikedBy.Contains(userId);
        return dto;
    }

    private static MinimizedTablatureDto ToMinimized(StoredTab tab, string? userId) => new(ToDto(tab, userId));

    private static void Apply(PublishedTablatureDto dto, TablatureUploadForm form, bool isAdmin)
    {
        dto.Title = form.Title.Trim();
        dto.Artist = form.Artist.Trim();
        dto.Scale = form.Scale.Trim();
        dto.Difficulty = form.Difficulty;
        dto.Comment = form.Comment;
        dto.Tags = (form.Tags ?? []).Select(t => t.Trim()).Where(t => t.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        // Visibility, filing, free and hidden-gem flags are the reviewers' choice.
        if (isAdmin)
        {
            dto.IsVisible = form.IsVisible;
            dto.ScaleFilter = form.ScaleFilter?.Trim() ?? "";
            dto.IsFree = form.IsFree;
            dto.IsHiddenGem = form.IsHiddenGem;
        }
    }

    private static void SetContent(StoredTab tab, byte[] file, PanFile panFile, BlobStore blobs)
    {
        tab.BlobKey = $"tablatures/{tab.Dto.Id}/{Guid.NewGuid():N}.pan";
        blobs.Put(tab.BlobKey, file);

        var tablatures = new List<TablatureModel>();
        if (panFile.Content is TablatureModel single)
            tablatures.Add(single);
        else if (panFile.Content is BundleModel bundle)
            bundle.ForEachTablature(tablatures.Add);

        tab.Dto.TablaturesCount = tablatures.Count;
        tab.Dto.TracksCount = tablatures.Sum(t => t.Tracks?.Count ?? 0);
        tab.Dto.BarsCount = tablatures.Sum(t => t.Bars?.Count ?? 0);
        tab.Dto.Duration = (int)Math.Round(tablatures.Sum(Duration));
        tab.Dto.TranspositionData = TranspositionDataSerializer.Serialize(new PanFileTranspositionData
        {
            Tablatures = tablatures.Select(t => new TablatureTranspositionData
            {
                Tracks = (t.Tracks ?? []).Select(NoteMap).ToList()
            }).ToList()
        });
    }

    /// <summary>
    /// How many times each pitch is played on the track: the notation of each note names a part of
    /// the track's handpan, whose tuning gives the pitch.
    /// </summary>
    private static TrackTranspositionData NoteMap(TrackModel track)
    {
        var data = new TrackTranspositionData();
        var pitches = new Dictionary<EHandpanPart, int>();
        foreach (var note in track.HandpanModel?.Notes ?? [])
        {
            if (note.GetNoteSample() is { } sample)
                pitches[note.HandpanPart] = sample.GetNumericValue();
        }

        foreach (var note in track.Notes ?? [])
        {
            if (note.SaveOnlyBackground)
                continue;
            if (pitches.TryGetValue(((ENotation)note.Note).ToHandpanPart(), out var pitch))
                data.Map[pitch] = data.Map.GetValueOrDefault(pitch) + 1;
        }
        return data;
    }

    /// <summary>
    /// Seconds the tablature lasts: every beat of every bar at the tempo in force, ramps included.
    /// </summary>
    private static double Duration(TablatureModel tablature)
    {
        var variations = (tablature.TempoVariations ?? []).OrderBy(v => v.BarIndex).ThenBy(v => v.BeatIndex).ToList();
        double seconds = 0;
        float tempo = variations.FirstOrDefault()?.Tempo ?? 120;
        TempoVariationModel? ramp = null;
        int rampBeat = 0;
        int v = 0;
        for (int bar = 0; bar < (tablature.Bars?.Count ?? 0); bar++)
        {
            for (int beat = 0; beat < tablature.Bars![bar].NumberOfBeats; beat++)
            {
                while (v < variations.Count && (variations[v].BarIndex < bar || (variations[v].BarIndex == bar && variations[v].BeatIndex <= beat)))
                {
                    ramp = variations[v].Duration > 0 ? variations[v] : null;
                    rampBeat = 0;
                    tempo = variations[v].Duration > 0 ? variations[v].Tempo : variations[v].FinalTempo > 0 ? variations[v].FinalTempo : variations[v].Tempo;
                    v++;
                }

                float current = tempo;
                if (ramp != null)
                {
                    current = ramp.Tempo + (ramp.FinalTempo - ramp.Tempo) * Math.Min(1f, rampBeat / (float)ramp.Duration);
                    rampBeat++;
                    if (rampBeat >= ramp.Duration)
                    {
                        tempo = ramp.FinalTempo;
                        ramp = null;
                    }
                }
                seconds += 60.0 / Math.Max(1f, current);
            }
        }
        return seconds;
    }

    /// <summary>
    /// A multipart upload as the client sends it: a "metadata" JSON part and a "file" part.
    /// </summary>
    internal static async Task<(T? Metadata, byte[]? File)> ReadFormAsync<T>(HttpContext http) where T : class
    {
        if (!http.Request.HasFormContentType)
            return (null, null);
        var form = await http.Request.ReadFormAsync();
        T? metadata = null;
        try
        {
            var json = form["metadata"].ToString();
            if (!string.IsNullOrEmpty(json))
                metadata = JsonSerializer.Deserialize<T>(json, _json);
        }
        catch (JsonException)
        {
        }

        byte[]? file = null;
        if (form.Files.GetFile("file") is { Length: > 0 } formFile)
        {
            using var stream = new MemoryStream();
            await formFile.CopyToAsync(stream);
            file = stream.ToArray();
        }
        return (metadata, file);
    }

    private static void NotifyAdmins(NotificationCenter notifications, Accounts accounts, ENotificationType type, object payload)
    {
        foreach (var admin in accounts.GetAdmins())
            notifications.Raise(admin.Id, type, payload);
    }

    // ---------- Search ----------

    private static TablatureSearchResults Search(IEnumerable<StoredTab> tabs, TablatureSearchParams p, string? userId, bool includeFacets)
    {
        var matching = tabs.Where(t => MatchesText(t.Dto, p.SearchText) && MatchesFilters(t.Dto, p.Filters ?? [])).ToList();
        var sorted = Sort(matching, p.SortOption).ToList();
        return new TablatureSearchResults
        {
            Results = sorted.Skip(Math.Max(0, p.PageIndex) * TablaturesPageSize).Take(TablaturesPageSize).Select(t => ToMinimized(t, userId)).ToList(),
            TotalCount = sorted.Count,
            PageSize = TablaturesPageSize,
            Facets = includeFacets ? BuildFacets(matching) : null
        };
    }

    /// <summary>
    /// Every word of the text must appear in the title, the artist, the author, the scale or a tag.
    /// </summary>
    private static bool MatchesText(PublishedTablatureDto dto, string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return true;
        var haystack = string.Join(' ', new[] { dto.Title, dto.Artist, dto.Author, dto.Scale, dto.ScaleFilter }.Concat(dto.Tags));
        return text.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .All(word => haystack.Contains(word, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Filters of different types must all match; filters of one type match when any of them does.
    /// </summary>
    private static bool MatchesFilters(PublishedTablatureDto dto, List<Filter> filters)
    {
        return filters.GroupBy(f => f.Type).All(group => group.Any(f => Matches(dto, f)));
    }

    private static bool Matches(PublishedTablatureDto dto, Filter filter)
    {
        var value = filter.Value ?? "";
        return filter.Type switch
        {
            FilterType.Difficulty => Enum.TryParse<Difficulty>(value, true, out var difficulty) && dto.Difficulty == difficulty,
            FilterType.Scale => string.Equals(dto.ScaleFilter, value, StringComparison.OrdinalIgnoreCase),
            FilterType.Category => dto.Tags.Any(t => string.Equals(t, value, StringComparison.OrdinalIgnoreCase)),
            FilterType.Artist => string.Equals(dto.Artist, value, StringComparison.OrdinalIgnoreCase),
            FilterType.Author => dto.AuthorId == value,
            FilterType.Free => value == Filter.HiddenGemsValue ? dto.IsHiddenGem : dto.IsFree,
            FilterType.AuthorType => value == Filter.OfficialValue ? dto.IsOfficialTab : !dto.IsOfficialTab,
            FilterType.Tuning => dto.Scale.Contains(value, StringComparison.OrdinalIgnoreCase),
            _ => true
        };
    }

    private static IEnumerable<StoredTab> Sort(IEnumerable<StoredTab> tabs, TablatureSortOption option) => option switch
    {
        TablatureSortOption.TitleAZ => tabs.OrderBy(t => t.Dto.Title, StringComparer.OrdinalIgnoreCase),
        TablatureSortOption.TitleZA => tabs.OrderByDescending(t => t.Dto.Title, StringComparer.OrdinalIgnoreCase),
        TablatureSortOption.Newest => tabs.OrderByDescending(t => t.Dto.CreatedAt),
        TablatureSortOption.Oldest => tabs.OrderBy(t => t.Dto.CreatedAt),
        TablatureSortOption.LeastPopular => tabs.OrderBy(t => t.Dto.Views).ThenBy(t => t.LikedBy.Count),
        _ => tabs.OrderByDescending(t => t.Dto.Views).ThenByDescending(t => t.LikedBy.Count)
    };

    private static List<FilterCategory> BuildFacets(List<StoredTab> tabs)
    {
        var dtos = tabs.Select(t => t.Dto).ToList();
        return
        [
            new FilterCategory
            {
                Name = Renroza.Core.Localization.Library.FilterCategory_Free,
                Filters = new List<Filter> { Filter.FreeTabs(dtos.Count(d => d.IsFree)), Filter.HiddenGems(dtos.Count(d => d.IsHiddenGem)) }
                    .Where(f => f.TablatureCount > 0).ToList()
            },
            new FilterCategory
            {
                Name = Renroza.Core.Localization.Library.FilterCategory_Difficulty,
                Filters = dtos.GroupBy(d => d.Difficulty).OrderBy(g => g.Key).Select(g => TabLibraryHelpers.GetFilter(g.Key, g.Count())).ToList()
            },
            new FilterCategory
            {
                Name = Renroza.Core.Localization.Library.FilterCategory_AuthorType,
                Filters = new List<Filter> { Filter.OfficialTabs(dtos.Count(d => d.IsOfficialTab)), Filter.CommunityTabs(dtos.Count(d => !d.IsOfficialTab)) }
                    .Where(f => f.TablatureCount > 0).ToList()
            },
            new FilterCategory
            {
                Name = Renroza.Core.Localization.Library.FilterCategory_Scales,
                SortByName = true,
                Filters = dtos.Where(d => !string.IsNullOrWhiteSpace(d.ScaleFilter)).GroupBy(d => d.ScaleFilter, StringComparer.OrdinalIgnoreCase)
                    .Select(g => new Filter(FilterType.Scale, g.Key, g.Key, g.Count())).ToList()
            },
            new FilterCategory
            {
                Name = Renroza.Core.Localization.Library.FilterCategory_Tags,
                SortByName = true,
                Filters = dtos.SelectMany(d => d.Tags).GroupBy(t => t, StringComparer.OrdinalIgnoreCase)
                    .Select(g => new Filter(FilterType.Category, g.Key, g.Key, g.Count())).ToList()
            }
        ];
    }

    private static List<Filter>? GroupFilters(IEnumerable<StoredTab> tabs, FilterType type) => type switch
    {
        FilterType.Artist => tabs.GroupBy(t => t.Dto.Artist, StringComparer.OrdinalIgnoreCase)
            .Select(g => new Filter(FilterType.Artist, g.Key, g.Key, g.Count(), g.Sum(t => t.Dto.Views))).ToList(),
        FilterType.Author => tabs.GroupBy(t => t.Dto.AuthorId)
            .Select(g => new Filter(FilterType.Author, g.Key, g.First().Dto.Author, g.Count(), g.Sum(t => t.Dto.Views))).ToList(),
        _ => null
    };

    private static IEnumerable<Filter> SortFilters(IEnumerable<Filter> filters, FilterSortOption option) => option switch
    {
        FilterSortOption.LeastPopular => filters.OrderBy(f => f.Views).ThenBy(f => f.Display, StringComparer.OrdinalIgnoreCase),
        FilterSortOption.Alphabetical => filters.OrderBy(f => f.Display, StringComparer.OrdinalIgnoreCase),
        FilterSortOption.ReverseAlphabetical => filters.OrderByDescending(f => f.Display, StringComparer.OrdinalIgnoreCase),
        FilterSortOption.MostTablature => filters.OrderByDescending(f => f.TablatureCount).ThenBy(f => f.Display, StringComparer.OrdinalIgnoreCase),
        FilterSortOption.LeastTablature => filters.OrderBy(f => f.TablatureCount).ThenBy(f => f.Display, StringComparer.OrdinalIgnoreCase),
        _ => filters.OrderByDescending(f => f.Views).ThenBy(f => f.Display, StringComparer.OrdinalIgnoreCase)
    };

    // ---------- Discover ----------

    private TabLibraryDTO BuildHome(string? userId)
    {
        var published = Published().ToList();
        var facets = BuildFacets(published).Where(c => c.Filters.Count > 0).ToList();
        List<MinimizedTablatureDto> Row(IEnumerable<StoredTab> tabs) => tabs.Take(DiscoverRowSize).Select(t => ToMinimized(t, userId)).ToList();

        var sections = new List<DiscoverSectionDto>
        {
            new(Renroza.Core.Localization.Library.Discover_Free, Row(Sort(published.Where(t => t.Dto.IsFree), TablatureSortOption.Newest)), DiscoverTablaturesSearchParams.FreeTabs()),
            new(Renroza.Core.Localization.Library.Discover_LastUploads, Row(Sort(published, TablatureSortOption.Newest)), DiscoverTablaturesSearchParams.LastUploads()),
            new(Renroza.Core.Localization.Library.Discover_MostPopular, Row(Sort(published, TablatureSortOption.MostPopular)), DiscoverTablaturesSearchParams.MostPopular()),
            new(Renroza.Core.Localization.Library.Discover_BestCommunityTabs, Row(Sort(published.Where(t => !t.Dto.IsOfficialTab), TablatureSortOption.MostPopular)), DiscoverTablaturesSearchParams.CommunityTabs()),
            new(Renroza.Core.Localization.Library.Discover_HiddenGems, Row(Sort(published.Where(t => t.Dto.IsHiddenGem), TablatureSortOption.MostPopular)), DiscoverTablaturesSearchParams.HiddenGems()),
        };
        // Rows with nothing to show are left out.
        sections.RemoveAll(s => s.Tablatures!.Count == 0);

        var difficulty = facets.FirstOrDefault(c => c.Name == Renroza.Core.Localization.Library.FilterCategory_Difficulty)?.Filters;
        var scales = facets.FirstOrDefault(c => c.Name == Renroza.Core.Localization.Library.FilterCategory_Scales)?.Filters;
        var tags = facets.FirstOrDefault(c => c.Name == Renroza.Core.Localization.Library.FilterCategory_Tags)?.Filters;
        var artists = SortFilters(GroupFilters(published, FilterType.Artist)!, FilterSortOption.MostPopular).Take(12).ToList();
        var authors = SortFilters(GroupFilters(published.Where(t => !t.Dto.IsOfficialTab), FilterType.Author)!, FilterSortOption.MostPopular).Take(12).ToList();

        if (difficulty?.Count > 0)
            sections.Add(new(Renroza.Core.Localization.Library.Discover_Difficulty, DiscoverSectionType.Difficulty, difficulty));
        if (scales?.Count > 0)
            sections.Add(new(Renroza.Core.Localization.Library.Discover_Scales, DiscoverSectionType.Scales, SortFilters(scales, FilterSortOption.MostTablature).ToList()));
        if (tags?.Count > 0)
            sections.Add(new(Renroza.Core.Localization.Library.Discover_Categories, DiscoverSectionType.Categories, SortFilters(tags, FilterSortOption.MostTablature).Take(24).ToList()));
        if (artists.Count > 0)
            sections.Add(new(Renroza.Core.Localization.Library.Discover_Artists, DiscoverSectionType.Artists, artists, FilterSortOption.MostPopular));
        if (authors.Count > 0)
            sections.Add(new(Renroza.Core.Localization.Library.Discover_Contributors, DiscoverSectionType.Authors, authors, FilterSortOption.MostPopular));

        return new TabLibraryDTO { Filters = facets, DiscoverSections = sections };
    }
}
