/*
 * Places a form field's widget inside a table cell when iTextSharp lays the cell out. The widget
 * is a square whose side is width, anchored at the cell's bottom-left or top-right corner inside
 * its padding. The field is then registered with the writer as an annotation.
 */
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace NorvaLia
{
    class FieldCell : IPdfPCellEvent
    {
        private PdfFormField  formField;
        private PdfWriter     writer;
        private int           width;
        private bool          adjustLeft;

        /// <summary>
        /// Init.
        /// </summary>
        public FieldCell(PdfFormField formField, int width, PdfWriter writer, bool adjustLeft)
        {
            this.formField  = formField;
            this.width      = width;
            this.writer     = writer;
            this.adjustLeft = adjustLeft;
        }

        /// <summary>
        /// Cell layout.
        /// </summary>
        public void CellLayout(PdfPCell cell, Rectangle position,
            PdfContentByte[] canvases)
        {
            // check the position of cell left or right
            canvases[PdfPTable.LINECANVAS].Reset();
            // For example, cell left 100, bottom 50, padding 2 and width 10 give a widget from
            // (102,52) to (112,62). The other branch measures inward from the top-right corner
            // instead.
            if (adjustLeft)
            {
                formField.SetWidget(new Rectangle(
                     position.Left + cell.PaddingLeft,
                     position.Bottom + cell.PaddingBottom,
                     position.Left + cell.PaddingLeft + width,
                     position.Bottom + cell.PaddingBottom + width),
                    PdfAnnotation.HighlightPush);
            }
            else
            {
                formField.SetWidget(new Rectangle(
                     position.Right - cell.PaddingRight - width,
                     position.Top - cell.PaddingTop - width,
                     position.Right - cell.PaddingRight,
                     position.Top - cell.PaddingTop),
                    PdfAnnotation.HighlightPush);
            }
            // Runs on every layout of the cell, adding the field annotation each time.
            writer.AddAnnotation(formField);
        }
    }
}
