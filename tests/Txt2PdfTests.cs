/*
 * Tests Txt2Pdf.CreatePDF from the outside: each test writes input text (and sometimes attachment,
 * media or image files) into a per-instance temp folder, converts it to out.pdf and reads the
 * result back with PdfReader. The helpers dig out page text, outline titles, annotations,
 * JavaScript actions and name trees so that the tests can check them. "Jobs" covers whole
 * conversions, and "Rules" covers formatting, progress, cancellation and error reporting. xUnit
 * creates a fresh instance for each test, so the folder and converter are never shared between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using Xunit;

namespace NorvaLia.Tests
{
    /// <summary>
    /// Each test converts files it writes to its own temp folder through Txt2Pdf.CreatePDF and
    /// reads the PDF back with the port's PdfReader.
    /// </summary>
    public class Txt2PdfTests : IDisposable
    {
        private const string Docket = "\u00031:00\u00011:00 Opening\n\u0001Judge: Smith\n\u0001Clerk: Jones\n";
        private readonly string _dir = Directory.CreateTempSubdirectory("txt2pdf").FullName;
        /// <summary>
        /// Some tests set properties or add Progress handlers on this converter before calling
        /// Convert.
        /// </summary>
        private readonly Txt2Pdf _converter = new Txt2Pdf();

        public void Dispose()
        {
            // Recursive delete removes every input and output file the test wrote.
            Directory.Delete(_dir, true);
        }

        #region Helpers
        private string Write(string name, string text)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        private string Pdf => Path.Combine(_dir, "out.pdf");

        /// <summary>
        /// Always reads in.txt and writes out.pdf in the temp folder, so a second call in the same
        /// test overwrites both, and passes an empty font name.
        /// </summary>
        private PdfReader Convert(string text, string wmFile = "", bool isMovieInside = true, string sImgFile = "", int iImgScale = 100)
        {
            _converter.CreatePDF(Write("in.txt", text), wmFile, Pdf, sImgFile, iImgScale, isMovieInside, "");
            return new PdfReader(Pdf);
        }

        /// <summary>
        /// Resolves an indirect reference so that callers can walk the object graph.
        /// </summary>
        private static PdfDictionary Dict(PdfObject obj) => (PdfDictionary)PdfReader.GetPdfObject(obj);

        /// <summary>
        /// Latin1 maps each byte to one char, so the tests can search the decoded page 1 content
        /// stream for literal words and operators.
        /// </summary>
        private static string Content(PdfReader reader) => Encoding.Latin1.GetString(reader.GetPageContent(1));

        private static byte[] Bytes(PdfObject stream) => PdfReader.GetStreamBytes((PrStream)PdfReader.GetPdfObject(stream));

        /// <summary>
        /// GetBookmark yields null when the PDF has no outline, which becomes an empty list so that
        /// counts can be asserted as zero.
        /// </summary>
        private static List<string> Outline(PdfReader reader) =>
            (SimpleBookmark.GetBookmark(reader) ?? new List<System.util.INullValueDictionary<string, object>>())
                .Select(b => (string)b["Title"]).ToList();

        /// <summary>
        /// Gathers annotations from every page; a page without an Annots array contributes nothing.
        /// </summary>
        private static IEnumerable<PdfDictionary> Annotations(PdfReader reader) =>
            Enumerable.Range(1, reader.NumberOfPages)
                .SelectMany(p => reader.GetPageN(p).GetAsArray(PdfName.Annots)?.ArrayList ?? new List<PdfObject>())
                .Select(Dict);

        /// <summary>
        /// A JavaScript action's JS entry may be a string or a stream, so both forms are decoded to
        /// text.
        /// </summary>
        private static List<string> Scripts(PdfReader reader) =>
            Annotations(reader).Select(a => a.GetAsDict(PdfName.A))
                .Where(a => a != null && PdfName.Javascript.Equals(a.Get(PdfName.S)))
                .Select(a => PdfReader.GetPdfObject(a.Get(PdfName.Js)) is PdfString s
                    ? s.ToUnicodeString() : Encoding.Latin1.GetString(Bytes(a.Get(PdfName.Js))))
                .ToList();

        /// <summary>
        /// Reads the flat Names array of the catalog's named tree, where keys sit at even indexes
        /// and each value follows its key.
        /// </summary>
        private static PdfArray NameTree(PdfReader reader, string tree) =>
            reader.Catalog.GetAsDict(PdfName.Names).GetAsDict(new PdfName(tree)).GetAsArray(PdfName.Names);

        /// <summary>
        /// Builds a valid 10-row RGB PNG of the given width by hand, so tests can set the image
        /// size without image files.
        /// </summary>
        private static string WritePng(string path, int width)
        {
            // One white row repeated; each row starts with filter byte 0.
            var raw = Enumerable.Repeat(new byte[] { 0 }.Concat(Enumerable.Repeat((byte)255, width * 3)), 10).SelectMany(r => r).ToArray();
            using var zipped = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(zipped, System.IO.Compression.CompressionLevel.Optimal))
                z.Write(raw);
            // IHDR holds a big-endian width (only its low 16 bits are set), height 10, bit depth
            // 8, colour type 2 (RGB) and zero compression, filter and interlace methods.
            var ihdr = new byte[] { 0, 0, (byte)(width >> 8), (byte)width, 0, 0, 0, 10, 8, 2, 0, 0, 0 };
            using var png = new MemoryStream();
            // The eight-byte PNG signature.
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            foreach (var (type, data) in new[] { ("IHDR", ihdr), ("IDAT", zipped.ToArray()), ("IEND", new byte[0]) })
            {
                var chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                // Each chunk is a big-endian length, then the type and data, then a big-endian CRC
                // over the type and data; GetBytes is little-endian on common platforms, hence
                // Reverse.
                png.Write(BitConverter.GetBytes(data.Length).Reverse().ToArray());
                png.Write(chunk);
                png.Write(BitConverter.GetBytes(Crc32(chunk)).Reverse().ToArray());
            }
            File.WriteAllBytes(path, png.ToArray());
            return path;
        }

        /// <summary>
        /// Bitwise CRC-32 as PNG uses it, with the reflected polynomial 0xEDB88320 and initial and
        /// final inversion.
        /// </summary>
        private static uint Crc32(byte[] data)
        {
            uint crc = ~0u;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            return ~crc;
        }
        #endregion

        #region Jobs
        [Fact]
        public void TextWithDocketAndBookmarks_HasTextAndDocketOutline()
        {
            // The line after the date and the two bookmark lines all show up as page text; only
            // the docket's party line becomes an outline entry.
            var reader = Convert("Hearing notes\n\u0002March 3, 2026\n" + Docket +
                                 "\u00041:05\u00011:05\u0001Smith\u0001Opened\n\u00042:10\u00012:10\u0001Jones\u0001Read\n");

            var content = Content(reader);
            foreach (var word in new[] { "Hearing notes", "March 3, 2026", "1:00 Opening", "Judge:", "Jones", "2:10", "Read" })
                Assert.Contains(word, content);
            // The party line "Judge: Smith" becomes the title "Judge  Smith\n".
            Assert.Equal(new[] { "Judge  Smith\n" }, Outline(reader));
        }

        [Fact]
        public void Attachment_IsEmbeddedAsAttach0WithOpenButton()
        {
            var file = Write("exhibit.txt", "exhibit A");
            var reader = Convert("\u00050:30\u0001March 3\u0001" + file + "\u0001exhibit.txt\u0001The exhibit\n");

            var names = NameTree(reader, "EmbeddedFiles");
            Assert.Equal("attach0", names.GetAsString(0).ToUnicodeString());
            Assert.Equal("exhibit A", Encoding.ASCII.GetString(Bytes(Dict(names[1]).GetAsDict(PdfName.EF).Get(PdfName.F))));
            // The single button's action launches the embedded file by its tree name.
            Assert.Equal("this.exportDataObject({ cName: \"attach0\", nLaunch: 2 });", Assert.Single(Scripts(reader)));
        }

        [Theory]
        [InlineData("video/x-ms-wmv", 300)]
        [InlineData("audio/mpeg", 1)]
        public void EmbeddedMedia_PlaysFromEachBookmarkTime(string mimeType, int playerHeight)
        {
            var media = Write("clip.wmv", "media bytes");
            _converter.MimeType = mimeType;
            // "75:30" and "1:15:30" both mean 4530 seconds (75*60+30), and "1:02:03" means 3723,
            // so each bookmark's script seeks to its own time.
            var reader = Convert("\u000475:30\u00011:15:30\u0001\u0001One\n\u00041:02:03\u00011:02:03\u0001\u0001Two\n", media);

            var screen = Annotations(reader).Single(a => PdfName.Screen.Equals(a.Get(PdfName.Subtype)));
            Assert.Equal("myScreen", screen.GetAsString(PdfName.T).ToUnicodeString());
            var action = screen.GetAsDict(PdfName.A);
            Assert.Equal(PdfName.Rendition, action.Get(PdfName.S));
            var spec = action.GetAsDict(PdfName.R).GetAsDict(PdfName.C).GetAsDict(PdfName.D);
            Assert.Equal("media bytes", Encoding.ASCII.GetString(Bytes(spec.GetAsDict(PdfName.EF).Get(PdfName.F))));
            Assert.Equal("myClip", NameTree(reader, "Renditions").GetAsString(0).ToUnicodeString());
            var scripts = Scripts(reader);
            Assert.Equal(2, scripts.Count);
            // Scripts come back in annotation order, so scripts[0] belongs to the first bookmark.
            Assert.Contains("time: 4530 }", scripts[0]);
            Assert.Contains("time: 3723 }", scripts[1]);
            // The player height differs by MIME type: 300 for video, 1 for audio.
            Assert.All(scripts, s => Assert.Contains("height: " + playerHeight + " }", s));
        }

        [Fact]
        public void LinkedMedia_IsAUrlFileSpecificationOfThePath()
        {
            var absent = Path.Combine(_dir, "absent.wmv");
            // With isMovieInside false the media file is not read, so a path that does not exist
            // is accepted.
            var reader = Convert("\u00040:05\u00010:05\u0001\u0001One\n", absent, false);

            var screen = Annotations(reader).Single(a => PdfName.Screen.Equals(a.Get(PdfName.Subtype)));
            var spec = screen.GetAsDict(PdfName.A).GetAsDict(PdfName.R).GetAsDict(PdfName.C).GetAsDict(PdfName.D);
            Assert.Equal(PdfName.Url, spec.Get(PdfName.Fs));
            Assert.Equal(absent, spec.GetAsString(PdfName.F).ToUnicodeString());
        }

        [Fact]
        public void OneInstance_KeepsTheOutlineForASecondDocument()
        {
            // Reusing one converter must not carry over or drop the outline; each conversion has
            // exactly one entry.
            Assert.Single(Outline(Convert(Docket)));
            Assert.Single(Outline(Convert(Docket)));
        }
        #endregion

        #region Rules
        [Fact]
        public void TextFormat_ContinuesNotesAndPartiesAndDropsLinesAfterADate()
        {
            var content = Content(Convert("\u0001before any marker\n\u0002March 3\ndropped line\n" + Docket +
                                          "  of the county court\n\u00041:05\u00011:05\u0001\u0001Opened\nand read\n"));

            Assert.Contains("\u0001before any marker", content);
            Assert.Contains("of the county court", content);
            Assert.Contains("and read", content);
            Assert.DoesNotContain("dropped line", content);
        }

        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, 1)]
        public void DocketWithoutParties_GetsAnOutlineEntryOnlyWhenShowEmptyBookmarks(bool show, int entries)
        {
            _converter.ShowEmptyBookmarks = show;

            // A docket with no party lines gets an outline entry only when ShowEmptyBookmarks is
            // true.
            Assert.Equal(entries, Outline(Convert("\u00031:00\u00011:00 Opening\n")).Count);
        }

        [Theory]
        [InlineData(200, 50, 100)]
        [InlineData(1200, 80, 523)]
        public void HeaderImage_IsOnPage1AtItsScaleCappedToTheTextWidth(int width, int scale, double shownWidth)
        {
            // A 200-pixel image at scale 50 is shown 100 wide; a 1200-pixel image at scale 80
            // would be 960 but is capped at 523.
            var reader = Convert("Notes\n", sImgFile: WritePng(Path.Combine(_dir, "head.png"), width), iImgScale: scale);

            var images = reader.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            Assert.Contains(images.Keys, k => images.GetAsStream(k).GetAsNumber(PdfName.Width).IntValue == width);
            // Takes the horizontal scale from the cm operator just before the image is drawn.
            var match = Regex.Match(Content(reader), @"([\d.]+) 0 0 [\d.]+ [\d.]+ [\d.]+ cm\s*/img\d+ Do");
            // The precision argument compares to one decimal place.
            Assert.Equal(shownWidth, double.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 1);
        }

        [Fact]
        public void Progress_RisesTo100OverMediaAndAttachmentsTogether()
        {
            // Two files of equal size, so the percent reaches 50 once the first of them is done.
            var media = Write("clip.wmv", new string('m', 100000));
            var file = Write("exhibit.txt", new string('a', 100000));
            var events = new List<(int State, double Percent)>();
            _converter.Progress += (state, percent) => { events.Add((state, percent)); return true; };

            Convert("\u00050:30\u0001March 3\u0001" + file + "\u0001exhibit.txt\u0001The exhibit\n", media);

            // State 0 opens at zero and state 2 closes at zero; state 1 events carry the rising
            // percent.
            Assert.Equal((0, 0.0), events[0]);
            Assert.Equal((2, 0.0), events[^1]);
            var percents = events.Where(e => e.State == 1).Select(e => e.Percent).ToList();
            Assert.Equal(percents.OrderBy(p => p), percents);
            Assert.Contains(50.0, percents);
            Assert.Equal(100.0, percents[^1]);
        }

        [Fact]
        public void ProgressAnsweringFalse_CancelsAndLeavesNoPdf()
        {
            // Allows the zero-percent event and every non-state-1 event, then refuses the first
            // state 1 event with a percent above zero.
            _converter.Progress += (state, percent) => state != 1 || percent == 0;

            var exc = Assert.Throws<COMException>(() => Convert("Notes\n", Write("clip.wmv", "media bytes")));
            // E_ABORT; the cancelled run must leave no output file.
            Assert.Equal(unchecked((int)0x80004004), exc.HResult);
            Assert.False(File.Exists(Pdf));
        }

        [Fact]
        public void MissingTextOrMediaFile_NamesThePath()
        {
            var missing = Path.Combine(_dir, "missing.txt");
            var exc = Assert.Throws<COMException>(() => _converter.CreatePDF(missing, "", Pdf, "", 100, true, ""));
            // A missing text file and a missing media file give different HResults, and both
            // messages name the path in angle brackets.
            Assert.Equal(unchecked((int)0xE0000001), exc.HResult);
            Assert.Contains("<" + missing + ">", exc.Message);

            exc = Assert.Throws<COMException>(() => Convert("Notes\n", Path.Combine(_dir, "missing.wmv")));
            Assert.Equal(unchecked((int)0xE0000002), exc.HResult);
            Assert.Contains("<" + Path.Combine(_dir, "missing.wmv") + ">", exc.Message);
        }

        [Theory]
        [InlineData("Notes\n\u00031:00 no time text\n", "Date should be placed on the first line", 2)]
        [InlineData("\u00031:00\u0001Opening\nno party yet\n", "Docket should be in format", 2)]
        [InlineData("\u00031:00\u0001Opening\n\u0001Judge: Smith\n\u0001no colon\n", "Docket should be one line.", 3)]
        [InlineData("Notes\n\n\u00041:05\u00011:05\u0001Smith\n", "Bookmark should be in format", 3)]
        [InlineData("\u00050:30\u0001March 3\u0001file\n", "Attach should be in format", 1)]
        [InlineData("\u00045\u00010:05\u0001Smith\u0001Opened\n", "Error time format", 1)]
        [InlineData("Notes\n\u00050:30\u0001March 3\u0001no-such-file.bin\u0001name\u0001note\n", "Attaching file <no-such-file.bin> does not exists", 2)]
        public void TextError_ReachesTheCallerWithItsLineNumberAndLeavesNoPdf(string text, string message, int line)
        {
            // Each case is one bad input, paired with the message prefix and the 1-based line it
            // is reported on.
            var exc = Assert.ThrowsAny<Exception>(() => Convert(text));

            Assert.StartsWith(message, exc.Message);
            Assert.EndsWith(" Line Number: " + line, exc.Message);
            // FullErrorInfo keeps the full message after the exception has been thrown.
            Assert.Contains(exc.Message, _converter.FullErrorInfo);
            Assert.False(File.Exists(Pdf));
        }
        #endregion
    }
}
