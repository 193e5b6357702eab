using System;

namespace NorvaLia.Example
{
    /// <summary>
    /// Does a COM client's part: sets the properties, prints each Progress event and calls
    /// CreatePDF.
    /// Arguments: txtFile wmFile pdfFile sImgFile iImgScale isMovieInside strFont, then any
    /// Name=Value for MediaWidth, MediaHeight, MimeType, FontSize, Volume, ShowEmptyBookmarks
    /// and Cancel=N, which answers false once the percent reaches N.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 7)
            {
                Console.Error.WriteLine("usage: txtFile wmFile pdfFile sImgFile iImgScale isMovieInside strFont [Name=Value ...]");
                return 2;
            }

            var converter = new Txt2Pdf();
            double cancelAt = double.MaxValue;
            for (int i = 7; i < args.Length; i++)
            {
                var pair = args[i].Split('=', 2);
                switch (pair[0])
                {
                    case "MediaWidth": converter.MediaWidth = int.Parse(pair[1]); break;
                    case "MediaHeight": converter.MediaHeight = int.Parse(pair[1]); break;
                    case "MimeType": converter.MimeType = pair[1]; break;
                    case "FontSize": converter.FontSize = int.Parse(pair[1]); break;
                    case "Volume": converter.Volume = int.Parse(pair[1]); break;
                    case "ShowEmptyBookmarks": converter.ShowEmptyBookmarks = bool.Parse(pair[1]); break;
                    case "Cancel": cancelAt = double.Parse(pair[1]); break;
                    default:
                        Console.Error.WriteLine("unknown setting: " + args[i]);
                        return 2;
                }
            }

            converter.Progress += (state, percent) =>
            {
                Console.WriteLine("progress {0} {1:0.#}", state, percent);
                return percent < cancelAt;
            };

            try
            {
                converter.CreatePDF(args[0], args[1], args[2], args[3], int.Parse(args[4]), bool.Parse(args[5]), args[6]);
            }
            catch (Exception exc)
            {
                Console.Error.WriteLine(exc.Message);
                Console.Error.WriteLine(converter.FullErrorInfo);
                return 1;
            }
            Console.WriteLine(args[2]);
            return 0;
        }
    }
}
