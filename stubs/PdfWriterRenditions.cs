// Stand-in: PdfWriter.AddRenditionName, which the code was written against and which the
// iTextSharp.LGPLv2.Core port lacks. It files renditions in a Renditions name tree of the
// catalog's Names dictionary through PdfWriter.ExtraCatalog. Limit: the port writes a Names
// dictionary of its own when the document has named destinations or embedded files, and
// ExtraCatalog does not override an entry the catalog already has, so in such a document the
// Renditions tree is not written.
namespace iTextSharp.text.pdf
{
    /// <summary>
    /// Files named renditions for the catalog.
    /// </summary>
    public static class PdfWriterRenditions
    {
        private static readonly PdfName _renditions = new PdfName("Renditions");

        /// <summary>
        /// Files the rendition under its name, so that a viewer's media.getRendition(name) finds
        /// it.
        /// </summary>
        /// <param name="writer">Pdf writer.</param>
        /// <param name="name">Rendition name.</param>
        /// <param name="rendition">Reference to the rendition.</param>
        public static void AddRenditionName(this PdfWriter writer, string name, PdfIndirectReference rendition)
        {
            var names = writer.ExtraCatalog.GetAsDict(PdfName.Names);
            if (names == null)
            {
                names = new PdfDictionary();
                writer.ExtraCatalog.Put(PdfName.Names, names);
            }
            var tree = names.GetAsDict(_renditions);
            if (tree == null)
            {
                tree = new PdfDictionary();
                tree.Put(PdfName.Names, new PdfArray());
                names.Put(_renditions, tree);
            }
            // A leaf holds its keys in sorted order, each followed by its value.
            var leaf = tree.GetAsArray(PdfName.Names);
            int index = 0;
            while (index < leaf.Size && string.CompareOrdinal(((PdfString)leaf[index]).ToUnicodeString(), name) < 0)
                index += 2;
            leaf.ArrayList.Insert(index, new PdfString(name, PdfObject.TEXT_UNICODE));
            leaf.ArrayList.Insert(index + 1, rendition);
        }
    }
}
