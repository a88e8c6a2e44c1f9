/*
 * Serializes a tablature or bundle model into the binary body of a .pan file through one
 * BinaryWriter that all the private methods share, so bytes come out in call order. WriteContent
 * is the only entry point: it writes the encrypted token and a bundle flag, then walks bundle
 * items, tablatures, tracks, handpans, notes and bars depth first. Every collection is written as
 * its count followed by its elements, and a null collection is written as a count of zero. Null
 * strings are written as empty ones, so a round trip turns null into "".
 */
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Core.Services;
using System.Text;

namespace Renroza
{
    /// <summary>
    /// Writes the part of a version 8 .pan file that follows the header: the encrypted access
    /// token, then the tablature or bundle, in the exact order PanFileReader_V8 reads them.
    /// </summary>
    public class PanFileContentWriter : IDisposable
    {
        /// <summary>
        /// Shared by every Write method; its UTF-8 encoding decides how the bytes of each string
        /// are laid out.
        /// </summary>
        private readonly BinaryWriter _writer;

        public PanFileContentWriter(Stream stream)
        {
            // leaveOpen keeps the caller's stream usable after Dispose, so the caller still owns
            // and closes it.
            _writer = new BinaryWriter(stream, Encoding.UTF8, leaveOpen: true);
        }

        public void WriteContent(IPanFileContent content, string accessToken)
        {
            // A null token falls back to PanFile.DefaultAccessToken. The result holds the 16-byte
            // IV followed by the cipher text, the layout CryptographyService.Decrypt expects.
            var encryptedToken = CryptographyService.Encrypt(accessToken ?? PanFile.DefaultAccessToken, CryptographyService.PanFileTokenKey);
            // The length prefix tells the reader how many token bytes to take, since the cipher
            // length varies with the token.
            _writer.Write(encryptedToken.Length);
            _writer.Write(encryptedToken);

            // The boolean tells the reader which branch follows. Content must be a BundleModel or
            // a TablatureModel; any other type makes the cast below throw InvalidCastException.
            if (content is BundleModel bundle)
            {
                _writer.Write(true);
                WriteBundle(bundle);
            }
            else
            {
                _writer.Write(false);
                WriteTablature((TablatureModel)content);
            }

            // Pushes any bytes still buffered in the writer to the stream before the caller reads
            // or closes it.
            _writer.Flush();
        }

        private void WriteBundle(BundleModel bundle)
        {
            // BinaryWriter.Write(string) throws on null, hence the empty-string fallback here and
            // on every other string field.
            _writer.Write(bundle.Name ?? "");
            _writer.Write(bundle.Author ?? "");
            var items = bundle.Items ?? [];
            _writer.Write(items.Count);
            foreach (var item in items)
                WriteBundleItem(item);
        }

        /// <summary>
        /// Recursive: a section writes its type, name and child count, then each child the same
        /// way, so the tree is flattened depth first with each subtree right after its parent's
        /// count.
        /// </summary>
        private void WriteBundleItem(BundleSectionModel item)
        {
            if (item is BundleFileModel file)
            {
                // A file item is tagged Tablature whatever its own ItemType, and carries a whole
                // tablature inline after its name, id and link.
                _writer.Write((int)BundleItemType.Tablature);
                _writer.Write(file.Name ?? "");
                _writer.Write(file.Id ?? "");
                _writer.Write(file.Link ?? "");
                WriteTablature(file.Tablature);
                return;
            }

            _writer.Write((int)item.ItemType);
            _writer.Write(item.Name ?? "");
            var children = item.Items ?? [];
            _writer.Write(children.Count);
            foreach (var child in children)
                WriteBundleItem(child);
        }

        /// <summary>
        /// The order is fixed: three strings, then tracks, then bars, then tempo variations, each
        /// variation written as five flat fields.
        /// </summary>
        private void WriteTablature(TablatureModel tablature)
        {
            _writer.Write(tablature.Name ?? "");
            _writer.Write(tablature.Artist ?? "");
            _writer.Write(tablature.Infos ?? "");

            var tracks = tablature.Tracks ?? [];
            _writer.Write(tracks.Count);
            foreach (var track in tracks)
                WriteTrack(track);

            var bars = tablature.Bars ?? [];
            _writer.Write(bars.Count);
            foreach (var bar in bars)
                WriteBar(bar);

            var variations = tablature.TempoVariations ?? [];
            _writer.Write(variations.Count);
            foreach (var variation in variations)
            {
                _writer.Write(variation.Tempo);
                _writer.Write(variation.BarIndex);
                _writer.Write(variation.BeatIndex);
                _writer.Write(variation.FinalTempo);
                _writer.Write(variation.Duration);
            }
        }

        private void WriteTrack(TrackModel track)
        {
            _writer.Write(track.Name ?? "");
            _writer.Write(track.Volume);
            _writer.Write(track.InstrumentRotation);
            WriteHandpan(track.HandpanModel);

            var beats = track.Beats ?? [];
            _writer.Write(beats.Count);
            foreach (var beat in beats)
            {
                _writer.Write(beat.BarIndex);
                _writer.Write(beat.BeatIndex);
                _writer.Write(beat.NumberOfSubdivision);
            }

            var splits = track.SplitSubdivisions ?? [];
            _writer.Write(splits.Count);
            foreach (var split in splits)
            {
                _writer.Write(split.BarIndex);
                _writer.Write(split.BeatIndex);
                _writer.Write(split.BeatSubdivisionIndex);
            }

            var notes = track.Notes ?? [];
            _writer.Write(notes.Count);
            foreach (var note in notes)
                WriteNote(note);

            var annotations = track.Annotations ?? [];
            _writer.Write(annotations.Count);
            foreach (var annotation in annotations)
            {
                _writer.Write(annotation.ColumnIndex);
                _writer.Write(annotation.Text ?? "");
            }
        }

        private void WriteHandpan(TrackHandpan handpan)
        {
            _writer.Write(handpan.Name ?? "");
            _writer.Write(handpan.IsFirstNoteCentered);
            _writer.Write(handpan.UseCustomNumbering);
            // Enum values are narrowed to one byte each, here and for the note's part and name
            // below.
            _writer.Write((byte)handpan.MutantNotesLayoutId);

            var notes = handpan.Notes ?? [];
            _writer.Write(notes.Count);
            foreach (HandpanNote note in notes)
            {
                _writer.Write((byte)note.HandpanPart);
                _writer.Write((byte)note.NoteName);
                _writer.Write(note.Octave);
                _writer.Write(note.IsDingPitch);
                _writer.Write(note.X);
                _writer.Write(note.Y);
                _writer.Write(note.Width);
                _writer.Write(note.Height);
                _writer.Write(note.Rotation);
                _writer.Write(note.CustomNotation ?? "");
            }
        }

        private void WriteNote(NoteModel note)
        {
            _writer.Write(note.SubdivisionIndex);
            _writer.Write(note.NoteIndex);
            _writer.Write(note.Background);
            _writer.Write(note.SaveOnlyBackground);
            _writer.Write(note.DesiredNote_Note);
            _writer.Write(note.DesiredNote_Octave);
            // A background-only note stops after six fields. With SaveOnlyBackground true, Note,
            // NuanceLevel, Effect, IsGraceNote and IsFingerRoll are left out, and the reader reads
            // the same flag to find where the next note starts.
            if (note.SaveOnlyBackground)
                return;

            _writer.Write(note.Note);
            _writer.Write(note.NuanceLevel);
            _writer.Write(note.Effect);
            _writer.Write(note.IsGraceNote);
            _writer.Write(note.IsFingerRoll);
        }

        private void WriteBar(BarModel bar)
        {
            _writer.Write(bar.NumberOfBeats);
            _writer.Write(bar.IsLineBreak);
            _writer.Write(bar.IsCompleted);
            // Both presence flags come before both strings, so for Section "A" and no subsection
            // the bytes are true, false, then "A".
            _writer.Write(bar.Section != null);
            _writer.Write(bar.Subsection != null);
            if (bar.Section != null)
                _writer.Write(bar.Section);
            if (bar.Subsection != null)
                _writer.Write(bar.Subsection);
        }

        public void Dispose()
        {
            // Disposing the writer leaves the stream open because of leaveOpen in the constructor.
            _writer.Dispose();
        }
    }
}
