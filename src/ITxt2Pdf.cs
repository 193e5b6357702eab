/*
 * COM-visible contract for a converter that builds a PDF from a text file plus watermark, image,
 * scale and font inputs. It exposes page size, MIME type, font size, volume and empty-bookmark
 * settings, and read-only error details.
 */
using System;
using System.Runtime.InteropServices;

namespace NorvaLia
{
    [Guid ( "88C9DF76-738C-4cb2-8A28-E7637B0A80F4" )]
    [ComVisible(true)]
    public interface ITxt2Pdf
	{
        void CreatePDF( string txtFile, string wmFile, string pdfFile, string sImgFile, int iImgScale
            , bool isWmvInternal, string strFont );

		int MediaWidth
		{
			get;
			set;
		}

		int MediaHeight
		{
			get;
			set;
		}

        string MimeType
        {
            get ;
            set ;
        }

		int FontSize
		{
			get;
			set;
		}

		int Volume
		{
			get;
			set;
		}

		bool ShowEmptyBookmarks
		{
			get;
			set;
		}

		string FullErrorInfo
		{
			get;
		}

        void ReleaseEventSink();
	}
}
