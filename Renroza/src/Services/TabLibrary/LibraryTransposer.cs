/*
 * Scores how well a published tablature fits each of the user's handpans, as a value from 0 to 1.
 * The score is the share of the tablature's note occurrences that land on handpan notes under the
 * best whole-number note offset. GetTranspositionItem computes the score and memoizes it per
 * tablature id and handpan id. SetTranspositionPreviews ranks every handpan with it, and
 * SetTranspositionResult stores one handpan's score on the view model. Transpose scores the same
 * idea on 64-bit note masks, and TestBitMethod times it.
 */
using Renroza.Services.Handpan;
using Renroza.ViewModels;
using System.Numerics;

namespace Renroza.Services.TabLibrary;

public class LibraryTransposer
{
    private readonly HandpanStore _handpanStore;

    /// <summary>
    /// Outer key is the tablature id, inner key the handpan id as a string. Entries are never
    /// removed, so a score lasts as long as this instance.
    /// </summary>
    private Dictionary<string, Dictionary<string, TranspositionPreviewItem>> _cache
        = new Dictionary<string, Dictionary<string, TranspositionPreviewItem>>();

    public LibraryTransposer(HandpanStore handpanStore)
    {
        _handpanStore = handpanStore;
    }

    public async ValueTask SetTranspositionPreviews(PublishedTablatureViewModel tablature)
    {
        var handpans = await _handpanStore.GetHandpanItemsAsync();
        // Best fit first; ties are broken alphabetically by handpan name.
        List<TranspositionPreviewItem> items = handpans
            .Select(handpan => GetTranspositionItem(tablature, handpan))
            .OrderByDescending(i => i.Percentage)
            .ThenBy(i => i.HandpanName)
            .ToList();
        tablature.TranspositionPreview = items;
    }

    public void SetTranspositionResult(PublishedTablatureViewModel tablature, UserHandpanItem handpan)
    {
        TranspositionPreviewItem item = GetTranspositionItem(tablature, handpan);

        tablature.TranspositionResult = item.Percentage;
    }

    private TranspositionPreviewItem GetTranspositionItem(PublishedTablatureViewModel tablature, UserHandpanItem handpan)
    {
        var handpanKey = handpan.Id.ToString();
        if (_cache.TryGetValue(tablature.Id, out Dictionary<string, TranspositionPreviewItem>? handpans))
        {
            if (handpans.TryGetValue(handpanKey, out TranspositionPreviewItem? item))
            {
                return item;
            }
        }
        else
        {
            _cache[tablature.Id] = new Dictionary<string, TranspositionPreviewItem>();
        }
        var transposedCache = _cache[tablature.Id];

        var fromNotes = handpan.Notes;
        // Only the first track of the first tablature is scored; its map goes from note number to
        // how often that note occurs.
        var noteDistribution = tablature.TranspositionData.Tablatures.FirstOrDefault()?.Tracks.FirstOrDefault()?.Map;
        if (noteDistribution == null)
        {
            // A tablature with no map scores 0, and this result is not cached.
            return new TranspositionPreviewItem(handpan, 0f);
        }

        bool fits = true;
        float value = 0f;
        // First checks whether every note is already on the handpan without shifting.
        foreach (KeyValuePair<int, int> kvp in noteDistribution)
        {
            if (!fromNotes.Contains(kvp.Key))
            {
                fits = false;
                break;
            }
        }

        if (fits)
        {
            value = 1f;
        }
        else
        {
            int totalNotes = noteDistribution.Values.Sum();
            if (totalNotes == 0)
            {
                // A map whose counts sum to zero counts as a full fit.
                value = 1f;
            }
            else
            {
                int bestScore = 0;
                var toNotes = noteDistribution.Keys.OrderBy(k => k).ToList();

                // With ascending Notes, forward lines up the tablature's highest note with the
                // handpan's lowest, and backward lines up its lowest note with the handpan's
                // highest. Offsets between them are the only ones where any note can overlap.
                // Example: handpan {50,52,55} and map {60:2,62:1,64:1} give offsets -14 to -5. The
                // best is -10, which maps 60→50 and 62→52 for a score of 3 of 4, or 0.75.
                var forward = fromNotes.First() - toNotes.Last();
                var backward = fromNotes.Last() - toNotes.First();

                var min = Math.Min(forward, backward);
                var max = Math.Max(forward, backward);

                for (int offset = min; offset <= max; offset++)
                {
                    int currentScore = 0;

                    foreach (var kvp in noteDistribution)
                    {
                        int shiftedNote = kvp.Key + offset;
                        if (fromNotes.Contains(shiftedNote))
                        {
                            // Each hit is weighted by how often that note occurs, so common notes
                            // matter more than rare ones.
                            currentScore += kvp.Value;
                        }
                    }

                    bestScore = Math.Max(bestScore, currentScore);
                    // A full match cannot be beaten, so the scan stops early.
                    if (bestScore == totalNotes)
                    {
                        break;
                    }
                }

                value = (bestScore == totalNotes) ? 1f : (float)bestScore / totalNotes;
            }
        }
        var newItem = new TranspositionPreviewItem(handpan, value);
        transposedCache[handpanKey] = newItem;
        return newItem;
    }

    /// <summary>
    /// Bit i set means note i is present. The score is the largest overlap, under any shift of
    /// fromNotes, divided by fromNotes' bit count.
    /// </summary>
    public float Transpose(ulong fromNotes, ulong toNotes)
    {
        var totalOnes = BitOperations.PopCount(fromNotes);

        var best = BitOperations.PopCount(fromNotes & toNotes);
        ulong value = fromNotes;

        // This is the number of left shifts until fromNotes' lowest bit passes toNotes' highest
        // bit. Example: from 0b0110 and to 0b1100 give 64-1-60-1 = 2 shifts, and the first shift
        // already matches both bits, so the result is 1.
        var shiftsLeft = 64 - BitOperations.TrailingZeroCount(fromNotes) - BitOperations.LeadingZeroCount(toNotes) - 1;
        for (int i = 1; i <= shiftsLeft; i++)
        {
            value <<= 1;
            var overlapCount = BitOperations.PopCount(value & toNotes);
            if (overlapCount == totalOnes)
            {
                return 1f;
            }
            best = Math.Max(overlapCount, best);
        }

        // Mirror bound for right shifts: stops once fromNotes' highest bit drops below toNotes'
        // lowest bit.
        var shiftsRight = 64 - BitOperations.TrailingZeroCount(toNotes) - BitOperations.LeadingZeroCount(fromNotes) - 1;
        value = fromNotes;
        for (int i = 1; i <= shiftsRight; i++)
        {
            value >>= 1;

            var overlapCount = BitOperations.PopCount(value & toNotes);
            if (overlapCount == totalOnes)
            {
                return 1f;
            }

            best = Math.Max(overlapCount, best);
        }

        return (float)best / totalOnes;
    }

    /// <summary>
    /// Times 100,000 Transpose calls on random mask pairs with a Stopwatch; nothing is returned.
    /// </summary>
    public void TestBitMethod()
    {
        var fromNotes = new List<ulong>();
        var toNotes = new List<ulong>();
        for (int i = 0; i < 100_000; i++)
        {
            fromNotes.Add(GetRandomULong());
            toNotes.Add(GetRandomULong());
        }
        var stopwatch = new System.Diagnostics.Stopwatch();
        stopwatch.Start();
        for (int i = 0; i < fromNotes.Count; i++)
        {
            Transpose(fromNotes[i], toNotes[i]);
        }
        stopwatch.Stop();
    }

    ulong GetRandomULong()
    {
        // Eight random bytes from the cryptographic generator are read as one ulong.
        Span<byte> buffer = stackalloc byte[8];
        System.Security.Cryptography.RandomNumberGenerator.Fill(buffer);
        return BitConverter.ToUInt64(buffer);
    }
}
