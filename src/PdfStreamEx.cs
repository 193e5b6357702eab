/*
 * Writes an embedded file's bytes into the PDF as a stream object while reporting progress. ToPdf
 * emits the dictionary, the stream keyword, the file contents copied in chunks (deflated when
 * compression was requested), and the endstream keyword. After each chunk, the Txt2Pdf instance is
 * asked through ProgressStream whether to continue, and a false answer aborts writing with a
 * COMException. FileEmbedded creates it over an open FileStream and later reads RawLength for the
 * embedded file's Size entry.
 */
using System;
using System.Collections;
using iTextSharp.text.pdf;
using System.IO;
using iTextSharp.text;

namespace NorvaLia
{
    class PdfStreamEx : PdfStream
    {
        internal static byte[] STARTSTREAM = DocWriter.GetIsoBytes("stream\n");
        internal static byte[] ENDSTREAM = DocWriter.GetIsoBytes("\nendstream");
        /// <summary>
        /// Combined byte count of both markers, 7 plus 10, giving 17.
        /// </summary>
        internal static int SIZESTREAM = STARTSTREAM.Length + ENDSTREAM.Length;
        private Txt2Pdf _process;

        /// <summary>
        /// Initialize stream.
        /// </summary>
        /// <param name="inputStream">Input stream.</param>
        /// <param name="writer">Pdf writer instance.</param>
        public PdfStreamEx(Stream inputStream, PdfWriter writer, Txt2Pdf process)
            : base(inputStream, writer)
        {
            _process = process;
        }

        /// <summary>
        /// Get pdf data.
        /// </summary>
        /// <param name="writer">Pdf writer.</param>
        /// <param name="os">Output stream.</param>
        public override void ToPdf(PdfWriter writer, Stream os)
        {
            // The filter entry is set before the dictionary is written so that readers know the
            // data following it is Flate-encoded.
            if (InputStream != null && Compressed)
            {
                Put(PdfName.Filter, PdfName.Flatedecode);
            }
            PdfEncryption crypto = null;
            if (crypto != null)
            {
                PdfObject filter = Get(PdfName.Filter);
                if (filter != null)
                {
                    if (PdfName.Crypt.Equals(filter))
                        crypto = null;
                    else if (filter.IsArray())
                    {
                        System.Collections.Generic.IList<PdfObject> a = ((PdfArray)filter).ArrayList;
                        if (a.Count > 0 && PdfName.Crypt.Equals(a[0]))
                            crypto = null;
                    }
                }
            }
            PdfObject nn = Get(PdfName.LENGTH);
            if (crypto != null && nn != null && nn.IsNumber())
            {
                int sz = ((PdfNumber)nn).IntValue;
                Put(PdfName.LENGTH, new PdfNumber(crypto.CalculateStreamSize(sz)));
                SuperToPdf(writer, os);
                Put(PdfName.LENGTH, nn);
            }
            else
                SuperToPdf(writer, os);
            os.Write(STARTSTREAM, 0, STARTSTREAM.Length);
            if (InputStream != null)
            {
                // Counts bytes read from the input, which is the uncompressed size that
                // FileEmbedded stores as Size.
                rawLength = 0;
                System.util.zlib.ZDeflaterOutputStream def = null;
                // The counter sits beneath any deflater, so it measures the bytes actually written
                // to the output.
                OutputStreamCounter osc = new OutputStreamCounter(os);
                OutputStreamEncryption ose = null;
                Stream fout = osc;
                if (crypto != null)
                {
                    ose = crypto.GetEncryptionStream(fout);
                    fout = ose;
                }
                if (Compressed)
                {
                    def = new System.util.zlib.ZDeflaterOutputStream(fout);
                    fout = def;
                }
                byte[] buf = new byte[67072];
                while (true)
                {                    
                    int n = InputStream.Read(buf, 0, buf.Length);
                    if (n <= 0)
                        break;
                    fout.Write(buf, 0, n);
                    rawLength += n;    
                    
                    // n is the chunk just copied, so progress advances by source bytes, not by
                    // compressed output.
                    if (!_process.ProgressStream(n))
                    {
                        throw new System.Runtime.InteropServices.COMException("", unchecked((int)0x80004004));    
                    }
                }
                // Finishing the deflater flushes its buffered tail. This must happen before the
                // counter is read, or the recorded length would fall short.
                if (def != null)
                    def.Finish();
                if (ose != null)
                    ose.Finish();
                // The written size is kept as the stream's input length for the WriteLength call
                // that FileEmbedded makes.
                InputStreamLength = (int)osc.Counter;
            }
            else
            {
                if (crypto != null)
                {
                    byte[] b;
                    if (StreamBytes != null)
                    {
                        b = crypto.EncryptByteArray(StreamBytes.ToArray());
                    }
                    else
                    {
                        b = crypto.EncryptByteArray(Bytes);
                    }
                    os.Write(b, 0, b.Length);
                }
                else if (StreamBytes != null)
                    StreamBytes.WriteTo(os);
                else
                    os.Write(Bytes, 0, Bytes.Length);
            }
            os.Write(ENDSTREAM, 0, ENDSTREAM.Length);
        }
    }
}
