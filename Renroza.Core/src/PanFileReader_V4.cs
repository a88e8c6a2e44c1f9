/*
 * Decodes the binary pan format into either a single tablature or a nested bundle of tablatures. A
 * leading boolean picks the path taken by ReadContent. A bundle's item list recurses through
 * ReadBundleItem and ReadBundleSectionItem until it reaches leaf items, and each leaf is read with
 * ReadTablature. ReadTablature in turn uses the inherited ReadTrack and the bar, split-subdivision
 * and tempo overrides defined here. Every list in the format is preceded by an Int32 count, and
 * all reads share one forward-moving reader, so the calls must follow the file layout exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Renroza.Core.Services;

namespace Renroza.Core
{
    public class PanFileReader_V4 : PanFileReader_V3
    {
        public override IPanFileContent ReadContent()
        {
            // This flag is the first value of the content and selects which layout follows.
            var isBundle = reader.ReadBoolean();
            if (isBundle)
            {
                return ReadBundle();
            }

            return ReadTablature();
        }

        public override bool IsBundle()
        {
            // This consumes the same flag byte that ReadContent reads, so the stream position
            // moves forward past it.
            return reader.ReadBoolean();
        }

        public override string ReadAccessToken(string arg)
        {
            var tokenByteCount = reader.ReadInt32();
            // On a seekable stream, a count larger than the bytes left is rejected before any
            // buffer is allocated; for example, a length of 100, a position of 90 and a count of
            // 20 throws. Non-seekable streams skip this check.
            if (reader.BaseStream.CanSeek && tokenByteCount > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new EndOfStreamException();
            var encryptedBytes = reader.ReadBytes(tokenByteCount);
            // The key passed in as arg is handed unchanged to the decryption call, together with
            // the raw token bytes.
            return CryptographyService.Decrypt(encryptedBytes, arg);
        }

        protected virtual BundleModel ReadBundle()
        {
            var content = new BundleModel();

            content.Name = reader.ReadString();
            content.Author = reader.ReadString();
            // The value is read only to advance past it; its content is discarded.
            reader.ReadBoolean(); // Legacy
            content.Items = new List<BundleSectionModel>();

            var bundleItemCount = reader.ReadInt32();
            for (var i = 0; i < bundleItemCount; i++)
                content.Items.Add(ReadBundleItem());

            return content;
        }

        protected virtual BundleSectionModel ReadBundleItem()
        {
            // Bundle sections can nest without limit, and each level recurses through here, so
            // deep nesting throws InsufficientExecutionStackException instead of overflowing the
            // stack.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            int type = reader.ReadInt32();
            // The type is stored as an Int32, but only its low byte survives the cast; for
            // example, 0x0101 becomes 1.
            var itemType = (BundleItemType)(byte)type;
            var name = reader.ReadString();



            // Only tablature items are leaves. Every other type is treated as a section with
            // children, even a type value that has no named enum member.
            if (itemType == BundleItemType.Tablature)
            {

                var file = ReadBundleFileItem();
                file.Name = name;
                return file;
            }
            else
            {
                var item = ReadBundleSectionItem();
                item.Name = name;
                item.ItemType = itemType;

                return item;
            }
        }

        protected virtual BundleFileModel ReadBundleFileItem()
        {
            // Residual data
            reader.ReadBoolean();
            // Together with the boolean above, this skips five bytes that the model does not keep.
            reader.ReadInt32();

            var tablature = ReadTablature();

            // The identifier is a fresh GUID on every read, so loading the same file twice gives
            // the same items different ids.
            var item = new BundleFileModel("", tablature, "", Guid.NewGuid().ToString());

            return item;
        }


        protected virtual BundleSectionModel ReadBundleSectionItem()
        {
            var item = new BundleSectionModel();

            item.Items = new List<BundleSectionModel>();
            // Each child is read through ReadBundleItem, so a child can itself be a section; the
            // count applies only to direct children.
            var itemCount = reader.ReadInt32();
            for (var i = 0; i < itemCount; i++)
                item.Items.Add(ReadBundleItem());


            return item;
        }

        protected virtual TablatureModel ReadTablature()
        {
            var tablature = new TablatureModel();

            // The three strings come before the lists, and the lists follow in the order tracks,
            // bars, tempo variations, each with its own Int32 count.
            tablature.Name = reader.ReadString();
            tablature.Artist = reader.ReadString();
            tablature.Infos = reader.ReadString();

            var trackCount = reader.ReadInt32();
            tablature.Tracks = new List<TrackModel>();
            for (var i = 0; i < trackCount; i++)
                tablature.Tracks.Add(ReadTrack());

            var barCount = reader.ReadInt32();
            tablature.Bars = new List<BarModel>();
            for (var i = 0; i < barCount; i++)
                tablature.Bars.Add(ReadBar());

            var variationCount = reader.ReadInt32();
            tablature.TempoVariations = new List<TempoVariationModel>();
            for (var i = 0; i < variationCount; i++)
                tablature.TempoVariations.Add(ReadTempoVariation());

            return tablature;
        }

        protected override SplitSubdivisionModel ReadSplitSubdivision()
        {
            return new SplitSubdivisionModel
            {
                BarIndex = reader.ReadInt16(),
                BeatIndex = reader.ReadByte(),
                BeatSubdivisionIndex = reader.ReadByte(),
            };
        }

        protected override BarModel ReadBar()
        {
            var section = new BarModel();

            section.NumberOfBeats = reader.ReadByte();
            section.IsLineBreak = reader.ReadBoolean();
            section.IsCompleted = reader.ReadBoolean();

            // Both presence flags come before either string, so the layout is four flag bytes
            // followed by zero, one or two strings. A missing string leaves its property at its
            // default.
            var hasSection = reader.ReadBoolean();
            var hasSubsection = reader.ReadBoolean();

            if (hasSection)
                section.Section = reader.ReadString();
            if (hasSubsection)
                section.Subsection = reader.ReadString();

            return section;
        }

        protected override TempoVariationModel ReadTempoVariation()
        {
            return new TempoVariationModel
            {
                Tempo = reader.ReadSingle(),
                BarIndex = reader.ReadInt16(),
                BeatIndex = reader.ReadByte(),
                FinalTempo = reader.ReadSingle(),
                Duration = reader.ReadByte()
            };
        }
    }
}
