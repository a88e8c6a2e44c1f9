// Stand-in for the online service's handpan catalogue (api/handpans/...): the list of catalogue
// handpans with their scales, one handpan with its notes, and the admin's upload, update and
// delete. The catalogue starts with a few common handpans; state lives in memory.

using Renroza.Core;
using Renroza.Core.Handpans;

namespace Renroza.ApiServer;

public static class HandpanRoutes
{
    private static readonly object _lock = new();
    private static readonly Dictionary<Guid, CatalogHandpan> _catalog = new();

    static HandpanRoutes()
    {
        // Ding, then the ring notes from the lowest.
        Seed("D Kurd 9", "Kurd / Annaziska", (ENote.D, 3), (ENote.A, 3), (ENote.Bflat, 3), (ENote.C, 4), (ENote.D, 4), (ENote.E, 4), (ENote.F, 4), (ENote.G, 4), (ENote.A, 4));
        Seed("C# Annaziska 9", "Kurd / Annaziska", (ENote.Csharp, 3), (ENote.Gsharp, 3), (ENote.A, 3), (ENote.B, 3), (ENote.Csharp, 4), (ENote.Dsharp, 4), (ENote.E, 4), (ENote.Fsharp, 4), (ENote.Gsharp, 4));
        Seed("F Low Pygmy 9", "Low Pygmy", (ENote.F, 3), (ENote.G, 3), (ENote.Aflat, 3), (ENote.C, 4), (ENote.Eflat, 4), (ENote.F, 4), (ENote.G, 4), (ENote.Aflat, 4), (ENote.C, 5));
        Seed("E Amara 9", "Amara / Celtic minor", (ENote.E, 3), (ENote.B, 3), (ENote.D, 4), (ENote.E, 4), (ENote.Fsharp, 4), (ENote.G, 4), (ENote.A, 4), (ENote.B, 4), (ENote.D, 5));
    }

    private static void Seed(string name, string scale, params (ENote Note, int Octave)[] notes)
    {
        var handpan = new CatalogHandpan { Id = Guid.NewGuid(), Name = name, Scale = scale, IsFirstNoteCentered = true };
        List<HandpanNote> layout = HandpanNotesGenerator.GetDings(1, 0).Where(n => n.HandpanPart == EHandpanPart.DingDome)
            .Concat(HandpanNotesGenerator.GetCircleNotes(notes.Length - 1, true))
            .ToList();
        for (int i = 0; i < layout.Count; i++)
        {
            layout[i].NoteName = notes[i].Note;
            layout[i].Octave = notes[i].Octave;
            layout[i].IsDingPitch = i == 0;
        }

        handpan.Notes = layout;
        Store(handpan);
    }

    /// <summary>
    /// Keeps the tuned notes with new ids linked to the handpan; the note count follows them.
    /// </summary>
    private static CatalogHandpan Store(CatalogHandpan handpan)
    {
        handpan.Notes = handpan.Notes.Where(n => n.IsTunedNote())
            .Select(n => new HandpanNote(n) { Id = Guid.NewGuid(), HandpanId = handpan.Id, CustomNotation = null }).ToList();
        handpan.NotesCount = handpan.Notes.Count;
        _catalog[handpan.Id] = handpan;
        return handpan;
    }

    public static void MapHandpans(this WebApplication app)
    {
        var accounts = app.Services.GetRequiredService<Accounts>();

        // Who is not signed in gets 401, a signed-in user who is not an admin 403.
        IResult? RefuseUnlessAdmin(HttpContext context)
        {
            var user = accounts.GetUser(context);
            if (user is null)
                return Results.Unauthorized();
            return user.Role == UserRole.Admin ? null : Results.StatusCode(StatusCodes.Status403Forbidden);
        }

        app.MapGet(ApiRoutes.HandpanCatalogGetAll, () =>
        {
            lock (_lock)
            {
                return Results.Ok(_catalog.Values.OrderBy(h => h.Name).Select(h => new CatalogHandpanItem(h)).ToList());
            }
        });

        app.MapGet(ApiRoutes.HandpanCatalogGetScales, () =>
        {
            lock (_lock)
            {
                return Results.Ok(_catalog.Values.Select(h => h.Scale).Where(s => !string.IsNullOrEmpty(s))
                    .Distinct().OrderBy(s => s).ToList());
            }
        });

        app.MapGet(ApiRoutes.HandpanCatalogGet, (Guid id) =>
        {
            lock (_lock)
            {
                return _catalog.TryGetValue(id, out var handpan) ? Results.Ok(handpan) : Results.NotFound();
            }
        });

        app.MapPost(ApiRoutes.HandpanCatalogUpload, (HttpContext context, CatalogHandpan handpan) =>
        {
            if (RefuseUnlessAdmin(context) is { } refused)
                return refused;
            if (string.IsNullOrWhiteSpace(handpan.Name) || string.IsNullOrWhiteSpace(handpan.Scale))
                return Results.BadRequest();

            handpan.Id = Guid.NewGuid();
            lock (_lock)
            {
                return Results.Ok(Store(handpan));
            }
        });

        app.MapPost(ApiRoutes.HandpanCatalogUpdate, (HttpContext context, CatalogHandpan handpan) =>
        {
            if (RefuseUnlessAdmin(context) is { } refused)
                return refused;
            if (string.IsNullOrWhiteSpace(handpan.Name) || string.IsNullOrWhiteSpace(handpan.Scale))
                return Results.BadRequest();

            lock (_lock)
            {
                return _catalog.ContainsKey(handpan.Id) ? Results.Ok(Store(handpan)) : Results.NotFound();
            }
        });

        app.MapDelete(ApiRoutes.HandpanCatalogDelete, (HttpContext context, Guid id) =>
        {
            if (RefuseUnlessAdmin(context) is { } refused)
                return refused;

            lock (_lock)
            {
                return _catalog.Remove(id) ? Results.NoContent() : Results.NotFound();
            }
        });
    }
}
