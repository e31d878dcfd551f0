using System.Windows.Forms;

namespace WriterManager
{
    /// <summary>
    /// Represent a single edit step in the writer area
    /// </summary>
    public class WriterAreaHistoryStep
    {
        /// <summary>
        /// Current writer data html
        /// </summary>
        public string WriterData;

        public int CaretIndex;
        public int CaretLine;
        public int SelectionStart;
        public int SelectionEnd;
        public int SelectionLength;
        public int SelectionPivot;
        public int SelectedObject;

        public bool HideCaret;
        public bool HideSelection;

        public int WrapWidth;

        /// <summary>
        /// Represent a single edit step in the writer area
        /// </summary>
        /// <param name="writerArea"></param>
        public WriterAreaHistoryStep(WriterArea writerArea)
        {
            // A null area leaves every field at its default, so WriterData stays null.
            if (writerArea == null) return;

            this.CaretIndex = writerArea.CaretIndex;
            this.CaretLine = writerArea.CaretLine;
            this.SelectionStart = writerArea.SelectionStart;
            this.SelectionEnd = writerArea.SelectionEnd;
            this.SelectionLength = writerArea.SelectionLength;
            this.SelectionPivot = writerArea.SelectionPivot;
            this.SelectedObject = writerArea.SelectedObject;
            this.HideCaret = writerArea.HideCaret;
            this.HideSelection = writerArea.HideSelection;

            this.WrapWidth = writerArea.WrapWidth;

            this.WriterData = writerArea.ToHTML();
        }

        public void Apply(WriterArea writerArea)
        {
            if (writerArea == null) return;

            // Wrap width is restored before the data so the text is laid out at the saved width.
            writerArea.WrapWidth = this.WrapWidth;
            writerArea.SetWriterData(this.WriterData);

            // Caret and selection go back only after SetWriterData, so they index into the
            // restored text.
            writerArea.CaretIndex = this.CaretIndex;
            writerArea.CaretLine = this.CaretLine;
            writerArea.SelectionStart = this.SelectionStart;
            writerArea.SelectionEnd = this.SelectionEnd;
            writerArea.SelectionLength = this.SelectionLength;
            writerArea.SelectionPivot = this.SelectionPivot;
            writerArea.SelectedObject = this.SelectedObject;
            writerArea.HideCaret = this.HideCaret;
            writerArea.HideSelection = this.HideSelection;
        }

        #region Stuff
        /// <summary>
        /// Two steps count as equal when text and wrap width match, even if caret or selection
        /// differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherStep = obj as WriterAreaHistoryStep;
            if (otherStep == null) return false;

            return this.WriterData == otherStep.WriterData &&
                   this.WrapWidth == otherStep.WrapWidth;
        }

        // Used to make the compiler shut up about overriding Equals without GetHashCode
        public override int GetHashCode()
        {
            // From the same text and wrap width as Equals, so equal steps hash alike.
            return (this.WriterData ?? string.Empty).GetHashCode() ^ this.WrapWidth;
        }
        #endregion
    }
}
