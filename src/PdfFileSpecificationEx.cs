using iTextSharp.text.pdf;
using System.IO;
using iTextSharp.text;

namespace NorvaLia
{
    /// <summary>
    /// Embeds files like PdfFileSpecification does, but through PdfStreamEx, so the copy reports
    /// progress and can be cancelled.
    /// </summary>
    class PdfFileSpecificationEx : PdfFileSpecification
    {
        /// <summary>
        /// Get the length of file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>File size.</returns>
        public static long GetFileLength(string filePath)
        {
            // if file not exists, throw exception
            if (!File.Exists(filePath))
            {
                // The file can still vanish before OpenRead, which then throws an IO error
                // instead.
                throw new TxtParseException(string.Format(Properties.Resources.ErrorFileAttachNotExists, filePath));
            }

            // get the length
            using (FileStream fs = File.OpenRead(filePath))
            {
                return fs.Length;
            }
        }

        /// <summary>
        /// Create PdfFileSpecificationEx.
        /// </summary>
        /// <param name="process">Process instance.</param>
        /// <param name="writer">Writer object.</param>
        /// <param name="filePath">File path to embed.</param>
        /// <param name="fileDisplay">File name display.</param>
        /// <param name="compress">Is use flat compress.</param>
        /// <returns>File specification object.</returns>
        public static PdfFileSpecificationEx FileEmbedded(Txt2Pdf process, PdfWriter writer,
        string filePath, string fileDisplay, bool compress)
        {
            // if file not exists, throw exception
            if (!File.Exists(filePath))
            {
                throw new TxtParseException(string.Format(Properties.Resources.ErrorFileAttachNotExists, filePath));
            }

            // create pdf file specification
            PdfFileSpecificationEx fs = new PdfFileSpecificationEx();
            fs.Writer = writer;
            // The display name is encoded with Cp1252.
            fs.Put(PdfName.F, new PdfString(fileDisplay, "Cp1252"));

            // create and attach file
            PdfStream stream;
            Stream inputStream = null;
            PdfIndirectReference refi, refi2;

            try
            {
                // The parameters object is reserved now so the stream can point to it, since its
                // size is known only after the stream has been written.
                refi2 = writer.PdfIndirectReference;
                inputStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                stream = new PdfStreamEx(inputStream, writer, process);
                stream.Put(PdfName.TYPE, PdfName.Embeddedfile);
                if (compress)
                {
                    stream.FlateCompress();
                }
                stream.Put(PdfName.Params, refi2);
                // AddToBody writes the stream, so the copy, the progress reports and any
                // cancellation all happen here.
                refi = writer.AddToBody(stream).IndirectReference;
                stream.WriteLength();

                PdfDictionary param = new PdfDictionary();
                // RawLength is the uncompressed byte count gathered while writing.
                param.Put(PdfName.Size, new PdfNumber(stream.RawLength));
                writer.AddToBody(param, refi2);
            }
            finally
            {
                // The input is closed even on failure or cancellation. Close errors are swallowed
                // so they never hide the original exception.
                if (inputStream != null)
                {
                    try
                    {
                        inputStream.Close(); 
                    }
                    catch
                    {
                    }
                }
            }

            // dictionary
            PdfDictionary f = new PdfDictionary();
            // The EF entry points at the written stream.
            f.Put(PdfName.F, refi);
            fs.Put(PdfName.EF, f);
            return fs;
        }
    }
}
