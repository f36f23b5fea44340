using CommonLibrary;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace CommonControls.Components
{
    /// <summary>
    /// Wraps complex behavior on a <see cref="DataGridView"/>
    /// </summary>
    [Designer(typeof(System.Windows.Forms.Design.ControlDesigner))]
    public class InheritableDataGridView : DataGridView
    {
        #region constants

        /// <summary>
        /// must match the the name of this class, minus type reference
        /// </summary>
        private const string className = "InheritableDataGridView";

        #endregion constants

        #region properties

        /// <summary>
        /// value for cells with error state
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Color ErrorColor { get; set; }
        /// <summary>
        /// value for cells with warning state
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Color WarningColor { get; set; }
        /// <summary>
        /// value for cells without error or warning state
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Color DefaultColor { get; set; }

        #endregion properties

        #region methods

        /// <summary>
        /// default constructor
        /// wraps private initialization method
        /// </summary>
        public InheritableDataGridView()
        {
            string MethodName = "::InheritableDataGridView";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // Sets the defaults this class relies on: read-only cells, no user-added or deleted
            // rows, a 15 px column header, no border, and the error, warning and default colours
            // red, yellow and white. Users cannot edit cells, so values change through code.
            InitializeComponent();

            #endregion implementation
        }

        /// <summary>
        /// sets the control's height to match, all rows present
        /// </summary>
        public void AutoSizeControlHeight()
        {
            string MethodName = "::AutoSizeControlHeight";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // With no rows the height is left as it is rather than shrunk to the header alone.
            if (RowCount <= 0)
            {
                return;
            }
            // No border or horizontal scroll bar height is included. A 15 px header and three 22
            // px rows give 15 + 66 = 81.
            int runner = ColumnHeadersHeight;
            foreach (DataGridViewRow row in this.Rows)
            {
                runner += row.Height;
            }
            Height = runner;

            #endregion implementation
        }

        /// <summary>
        /// Sets the with of all columns to the distributed value
        /// based on how many columns are present and the width of the control
        /// </summary>
        public void AutoSizeColumnWidth()
        {
            string MethodName = "::AutoSizeColumnWidth";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // Returning on zero columns also keeps the division below from dividing by zero.
            if (ColumnCount <= 0)
            {
                return;
            }

            // The inner vertical scroll bar's width is subtracted only while that bar is visible.
            int scrollbarWidth = 0;
            VScrollBar scrollbar = this.Controls.OfType<VScrollBar>().First();
            if (scrollbar != null)
            {
                if (scrollbar.Visible)
                {
                    scrollbarWidth = SystemInformation.VerticalScrollBarWidth;
                }
            }
            // Integer division drops the remainder. A 421 px grid with a visible 17 px bar and 3
            // columns gives 404 / 3 = 134 per column, leaving 2 px unassigned.
            int distribution = (this.Width - scrollbarWidth) / this.Columns.Count;
            foreach (DataGridViewColumn column in Columns)
            {
                column.Width = distribution;
            }

            #endregion implementation
        }

        #region cell value getters

        /// <summary>
        /// returns the current value for the referenced row, inferred column, as a floating point
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public float GetCellValueFloat(int row)
        {
            string MethodName = "::GetCellValueFloat";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // Logical rows work as follows. With three columns or fewer, each logical row is a
            // grid row and its value sits in column 1. With more than three columns, each grid row
            // holds two logical rows: even ones use columns 0 and 1 with the value in column 1,
            // and odd ones use columns 2 and 3 with the value in column 3. For example, logical
            // row 5 maps to grid row 2, column 3, and logical row 4 maps to grid row 2, column 1.
            // Every row-based member below repeats this mapping, so they must stay in step.
            int col = 1;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0) col = 3;
                row /= 2;
            }

            // float.Parse uses the current culture, matching the ToString used by the setters. Its
            // exceptions for null, non-numeric or out-of-range text reach the caller unhandled.
            return getCellValueFloat(row, col);

            #endregion implementation
        }
        /// <summary>
        /// returns the current value for the referenced row, inferred column, as an integer
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public int GetCellValueInt(int row)
        {
            string MethodName = "::GetCellValueInt";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            if (this == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return 0;
            }
            int col = 1;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0) col = 3;
                row /= 2;
            }

            // This is the only numeric getter that does not throw on bad text; anything
            // int.TryParse rejects comes back as 0.
            return getCellValueInt(row, col);

            #endregion implementation
        }
        /// <summary>
        /// returns the current value for the referenced row, inferred column, as a unsigned 32 bit
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public uint GetCellValueUInt(int row)
        {
            string MethodName = "::GetCellValueUInt";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            int col = 1;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0) col = 3;
                row /= 2;
            }

            // uint.Parse throws on negative text such as "-1", as well as on null or non-numeric
            // text, and nothing here catches it.
            return getCellValueUInt(row, col);

            #endregion implementation
        }
        /// <summary>
        /// returns the current value for the referenced row, inferred column, as an unsigned 64 bit
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public ulong GetCellValueUInt64(int row)
        {
            string MethodName = "::GetCellValueUInt64";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            int col = 1;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0) col = 3;
                row /= 2;
            }

            // ulong.Parse throws on negative, null or non-numeric text, and the exception reaches
            // the caller.
            return getCellValueUInt64(row, col);

            #endregion implementation
        }
        /// <summary>
        /// returns the current value for the referenced row, inferred column, as a double
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public double GetCellValueDouble(int row)
        {
            string MethodName = "::GetCellValueDouble";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            int col = 1;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0) col = 3;
                row /= 2;
            }

            // double.Parse follows the current culture and throws on null or non-numeric text,
            // uncaught.
            return getCellValueDouble(row, col);

            #endregion implementation
        }
        /// <summary>
        /// returns the current value for the referenced row, inferred column, as a boolean
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public bool GetCellValueBoolean(int row)
        {
            string MethodName = "::GetCellValueBoolean";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            int col = 1;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0) col = 3;
                row /= 2;
            }

            // Reading can change the grid: a text cell whose value does not parse as a boolean is
            // overwritten with "false" before false is returned.
            return getCellValueBoolean(row, col);

            #endregion implementation
        }
        /// <summary>
        /// returns the current value for the referenced row, inferred column, as a string
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public string GetCellValueString(int row)
        {
            string MethodName = "::GetCellValueString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            int col = 1;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0) col = 3;
                row /= 2;
            }

            // Returns null for an empty cell but string.Empty for a row or column past the end, so
            // callers see two different empty results.
            return getCellValueString(row, col);

            #endregion implementation
        }

        #endregion cell value getters

        #region cell value setters

        /// <summary>
        /// sets the value to the referenced row, inferred column with the passed float converted to string
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public void SetCellValue(int row, float value)
        {
            string MethodName = "::SetCellValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // ToString follows the current culture, which is also what the float getter parses
            // with; a value written under one culture and read under another may not parse.
            SetCellValue(row, value.ToString());

            #endregion implementation
        }
        /// <summary>
        /// sets the value to the referenced row, inferred column with the passed int converted to string
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public void SetCellValue(int row, int value)
        {
            string MethodName = "::SetCellValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            SetCellValue(row, value.ToString());

            #endregion implementation
        }
        /// <summary>
        /// sets the value to the referenced row, inferred column with the passed unsigned 32 bit converted to string
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public void SetCellValue(int row, uint value)
        {
            string MethodName = "::SetCellValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            SetCellValue(row, value.ToString());

            #endregion implementation
        }
        /// <summary>
        /// sets the value to the referenced row, inferred column with the passed unsigned 64 bit converted to string
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public void SetCellValue(int row, ulong value)
        {
            string MethodName = "::SetCellValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            SetCellValue(row, value.ToString());

            #endregion implementation
        }
        /// <summary>
        /// sets the value to the referenced row, inferred column with the passed double converted to string
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public void SetCellValue(int row, double value)
        {
            string MethodName = "::SetCellValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // Same culture pairing as the float setter: text written here is read back by
            // double.Parse.
            SetCellValue(row, value.ToString());

            #endregion implementation
        }
        /// <summary>
        /// sets the value to the referenced row, inferred column with the passed boolean converted to string
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public void SetCellValue(int row, bool value)
        {
            string MethodName = "::SetCellValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // bool.ToString writes "True" or "False", which Boolean.Parse accepts for check box
            // cells and bool.TryParse accepts when reading back.
            SetCellValue(row, value.ToString());

            #endregion implementation
        }
        /// <summary>
        /// overloads the call to include automatic column selection and wraps to <see cref="SetCellValue(int,int,string)"/>
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public void SetCellValue(int row, string value)
        {
            string MethodName = "::SetCellValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            int col = 1;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0) col = 3;
                row /= 2;
            }
            SetCellValue(row, col, value);

            #endregion implementation
        }
        /// <summary>
        /// overloads the call to include automatic column selection and wraps to <see cref="SetCellValue(int,int,string)"/>
        /// in addition to setting the color wrapps to <see cref="SetRowColor(int,Color)"/>
        /// <remarks>
        /// use this over normal sequence in the attempt to provide parameter based decisions for columns
        /// </remarks>
        /// </summary>
        public void SetCellValue(int row, string value, Color color)
        {
            string MethodName = "::SetCellValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // The unmapped row is kept because SetRowColor does its own mapping; passing it the
            // halved row would colour a different logical row.
            int logicalRow = row;
            int col = 1;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0) col = 3;
                row /= 2;
            }
            SetCellValue(row, col, value);
            //override everything to see the color change
            SetRowColor(logicalRow, color);

            #endregion implementation
        }
        /// <summary>
        /// returns early upon parameter mismatch,
        /// thows to <see cref="TraceEventType.Error"/> event
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="col">Specifies the index of the column of the cell referenced.</param>
        /// <param name="value">The value to be assigned to the cell. If the cell's value is a boolean, will be parse with <see cref="Boolean.Parse"/> </param>
        public void SetCellValue(int row, int col, string value)
        {
            string MethodName = "::SetCellValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // A row or column past the end is logged and the call does nothing.
            if (this.Rows.Count <= row || this.Columns.Count <= col)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return;
            }
            try
            {
                // Check box cells store a bool, so the text is parsed first. Text other than
                // "true" or "false" (in any case) throws, is caught below, and leaves the cell
                // unchanged.
                if (this.Rows[row].Cells[col] is DataGridViewCheckBoxCell)
                {
                    bool bValue = Boolean.Parse(value);
                    DataGridViewCheckBoxCell cell = this.Rows[row].Cells[col] as DataGridViewCheckBoxCell;
                    //anti-spaz logic
                    //to account for initializations of null
                    if (cell.Value == null ||
                        (bool)cell.Value != bValue)
                    {
                        cell.Value = bValue;
                    }
                }
                else
                {
                    //anti-spazz
                    string checker = (string)this.Rows[row].Cells[col].Value;
                    // Writing only on a change means repeating the same value raises no
                    // CellValueChanged. The cast assumes string content; any other type throws
                    // InvalidCastException, which is caught and logged.
                    if (checker != value)
                    {
                        this.Rows[row].Cells[col].Value = value; 
                    }
                }
            }
            catch (Exception)
            {
                // Every failure in the block above ends here after logging, so the caller cannot
                // tell that the value was not written.
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
            }

            #endregion implementation
        }

        #endregion cell value setters

        #region color setters

        /// <summary>
        /// overrides the <see cref="SetCellColor(int,Color)"/> in the attempt to provide external control over
        /// the binary nature of <see cref="DataGridViewCell.Style"/> unless selected
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cells referenced.</param>
        /// <param name="color">The color to be assigned to the row. </param>
        public void SetRowColor(int row, Color color)
        {
            string MethodName = "::SetRowColor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // Uses the same logical-row mapping as the value methods, but the colour spans a whole
            // half. Even logical rows colour columns 0 and 1, and odd ones colour column 2 through
            // the last column. For example, logical row 3 in a four-column grid colours grid row
            // 1, columns 2 and 3. With three columns or fewer the whole grid row is coloured.
            int startCol = 0;
            int endCol = Columns.Count;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0)
                {
                    startCol = 2;
                }
                else
                {
                    endCol = 2;
                }
                row /= 2;
            }

            for (int col = startCol; col < endCol; col++)
            {
                if (col >= Columns.Count)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error,
                        trEvents.Exception,
                        className + MethodName);
                    return;
                }
                setCellColor(row, col, color);
            }

            #endregion implementation
        }
        /// <summary>
        /// overrides the <see cref="SetCellColor(int,Color)"/> in the attempt to provide external control over
        /// the binary nature of <see cref="DataGridViewCell.Style"/> unless selected
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        public void SetCellWarningState(int row)
        {
            string MethodName = "::SetCellWarningState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // The warning, error and clear methods share SetRowColor's mapping. They read
            // WarningColor, ErrorColor or DefaultColor at call time, so changing those properties
            // affects only later calls.
            int startCol = 0;
            int endCol = Columns.Count;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0)
                {
                    startCol = 2;
                }
                else
                {
                    endCol = 2;
                }
                row /= 2;
            }

            for (int col = startCol; col < endCol; col++)
            {
                setCellWarningState(row, col);
            }

            #endregion implementation
        }
        /// <summary>
        /// overrides the <see cref="SetCellColor(int,Color)"/> in the attempt to provide external control over
        /// the binary nature of <see cref="DataGridViewCell.Style"/> unless selected
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        public void ClearCellErrorState(int row)
        {
            string MethodName = "::ClearCellErrorState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            int startCol = 0;
            int endCol = Columns.Count;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0)
                {
                    startCol = 2;
                }
                else
                {
                    endCol = 2;
                }
                row /= 2;
            }

            for (int col = startCol; col < endCol; col++)
            {
                clearCellErrorState(row, col);
            }

            #endregion implementation
        }
        /// <summary>
        /// overrides the <see cref="SetCellColor(int,Color)"/> in the attempt to provide external control over
        /// the binary nature of <see cref="DataGridViewCell.Style"/> unless selected
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        public void SetCellErrorState(int row)
        {
            string MethodName = "::SetCellErrorState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            int startCol = 0;
            int endCol = Columns.Count;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0)
                {
                    startCol = 2;
                }
                else
                {
                    endCol = 2;
                }
                row /= 2;
            }

            for (int col = startCol; col < endCol; col++)
            {
                setCellErrorState(row, col);
            }

            #endregion implementation
        }
        /// <summary>
        /// overrides the <see cref="SetCellColor(int,Color)"/> in the attempt to provide external control over
        /// the binary nature of <see cref="DataGridViewCell.Style"/> unless selected
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="color">The color to be assigned to the cell.</param>
        public void SetCellColor(int row, Color color)
        {
            string MethodName = "::SetCellColor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // Maps the row and picks columns exactly as SetRowColor does.
            int startCol = 0;
            int endCol = Columns.Count;
            if (Columns.Count > 3)
            {
                if ((row % 2) != 0)
                {
                    startCol = 2;
                }
                else
                {
                    endCol = 2;
                }
                row /= 2;
            }

            for (int col = startCol; col < endCol; col++)
            {
                setCellColor(row, col, color);
            }

            #endregion implementation
        }
        /// <summary>
        /// setter method to change the color as needed
        /// <remarks>
        /// required to explicitly set <see cref="DataGridViewCellStyle.BackColor"/> &amp; <see cref="DataGridViewCellStyle.SelectionBackColor"/>
        /// </remarks>
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="col">Specifies the index of the column of the cell referenced.</param>
        /// <param name="color">The color to be assigned to the cell.</param>
        private void setCellColor(int row, int col, Color color)
        {
            string MethodName = "::setCellColor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            if (this.Rows.Count <= row || this.Columns.Count <= col)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
            }
            else
            {
                // Reading Style gives the cell its own style object, so colours set here override
                // RowsDefaultCellStyle for this cell only.
                DataGridViewCellStyle style = this.Rows[row].Cells[col].Style;
                //anti-spazz
                if (this.Rows[row].Cells[col].Style.BackColor != color)
                {
                    // The comparison reads the cell's own BackColor, which starts as Color.Empty,
                    // so the first colouring of a cell always writes, even for white. The
                    // selection colour is set too because the default selection background is
                    // white, and a selected cell would otherwise hide its state colour.
                    style.BackColor = color;
                    style.SelectionBackColor = color;
                }
            }

            #endregion implementation
        }

        #endregion color setters

        #region cell value getters

        /// <summary>
        /// return the current value of the given column &amp; row assuming the local <see cref="DataGridViewColumnCollection"/> type is float
        /// returns early upon parameter mismatch or a 0f value
        /// throws an exception on exception to managed code
        /// thows to <see cref="TraceEventType.Error"/> event
        /// and exception message / debug trace
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="col">Specifies the index of the column of the cell referenced.</param>
        private float getCellValueFloat(int row, int col)
        {
            string MethodName = "::getCellValueFloat";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // A row or column past the end returns 0, which callers cannot tell apart from a
            // stored 0.
            if (this.Rows.Count <= row || this.Columns.Count <= col)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return 0;
            }

            return float.Parse((string)this.Rows[row].Cells[col].Value);

            #endregion implementation
        }
        /// <summary>
        /// return the current value of the given column &amp; row assuming the local <see cref="DataGridViewColumnCollection"/> type is int
        /// returns early upon parameter mismatch or a 0 value
        /// thows to <see cref="TraceEventType.Error"/> event
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="col">Specifies the index of the column of the cell referenced.</param>
        private int getCellValueInt(int row, int col)
        {
            string MethodName = "::getCellValueInt";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            if (this.Rows.Count <= row || this.Columns.Count <= col)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return 0;
            }
            int value = 0;
            // The out value is already 0 when TryParse fails; the reset below makes that explicit.
            // The cast still throws InvalidCastException if the cell holds a non-string value.
            bool status = int.TryParse((string)this.Rows[row].Cells[col].Value, out value);
            if (!status)
            {
                value = 0;
            }
            return value;

            #endregion implementation
        }
        /// <summary>
        /// return the current value of the given column &amp; row assuming the local <see cref="DataGridViewColumnCollection"/> type is unsigned 32 bit
        /// returns early upon parameter mismatch or a 0 value
        /// throws an exception on exception to managed code
        /// thows to <see cref="TraceEventType.Error"/> event
        /// and exception message / debug trace
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="col">Specifies the index of the column of the cell referenced.</param>
        private uint getCellValueUInt(int row, int col)
        {
            string MethodName = "::getCellValueUInt";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            if (this.Rows.Count <= row || this.Columns.Count <= col)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return 0;
            }

            return uint.Parse((string)this.Rows[row].Cells[col].Value);

            #endregion implementation
        }
        /// <summary>
        /// return the current value of the given column &amp; row assuming the local <see cref="DataGridViewColumnCollection"/> type is unsigned 64 bit
        /// returns early upon parameter mismatch or a 0 value
        /// throws an exception on exception to managed code
        /// thows to <see cref="TraceEventType.Error"/> event
        /// and exception message / debug trace
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="col">Specifies the index of the column of the cell referenced.</param>
        private ulong getCellValueUInt64(int row, int col)
        {
            string MethodName = "::getCellValueUInt64";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            if (this.Rows.Count <= row || this.Columns.Count <= col)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return 0;
            }

            return ulong.Parse((string)this.Rows[row].Cells[col].Value);

            #endregion implementation
        }
        /// <summary>
        /// return the current value of the given column &amp; row assuming the local <see cref="DataGridViewColumnCollection"/> type is double
        /// returns early upon parameter mismatch or a 0 value
        /// throws an exception on exception to managed code
        /// thows to <see cref="TraceEventType.Error"/> event
        /// and exception message / debug trace
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="col">Specifies the index of the column of the cell referenced.</param>
        private double getCellValueDouble(int row, int col)
        {
            string MethodName = "::getCellValueDouble";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            if (this.Rows.Count <= row || this.Columns.Count <= col)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return 0;
            }

            return double.Parse((string)this.Rows[row].Cells[col].Value);

            #endregion implementation
        }
        /// <summary>
        /// return the current value of the given column &amp; row assuming the local <see cref="DataGridViewColumnCollection"/> type is boolean
        /// returns early upon parameter mismatch or a false value
        /// resets a cell that can not be parsed to "false"
        /// thows to <see cref="TraceEventType.Error"/> event
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="col">Specifies the index of the column of the cell referenced.</param>
        private bool getCellValueBoolean(int row, int col)
        {
            string MethodName = "::getCellValueBoolean";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            bool returnValue = false;
            if (this.Rows.Count <= row || this.Columns.Count <= col)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return false;
            }
            // Check box cells hold a bool or null, and null reads as false.
            if (this.Rows[row].Cells[col] is DataGridViewCheckBoxCell)
            {
                if (((DataGridViewCheckBoxCell)this.Rows[row].Cells[col]).Value != null)
                {
                    returnValue = (bool)((DataGridViewCheckBoxCell)this.Rows[row].Cells[col]).Value;
                }
            }
            else
            {
                returnValue = false;
                // "as string" turns any non-string value into null, which TryParse rejects, so
                // such a cell is also overwritten with "false".
                bool status = bool.TryParse((this.Rows[row].Cells[col].Value as string), out returnValue);
                if (!status)
                {
                    // This write bypasses SetCellValue and its change check, so a read can raise
                    // the grid's value-change handling.
                    this.Rows[row].Cells[col].Value = "false";
                }
            }
            return returnValue;

            #endregion implementation
        }
        /// <summary>
        /// return the current value of the given column &amp; row assuming the local <see cref="DataGridViewColumnCollection"/> type is string
        /// returns early upon parameter mismatch or an empty string
        /// throws an exception on exception to managed code
        /// thows to <see cref="TraceEventType.Error"/> event
        /// and exception message / debug trace
        /// </summary>
        /// <param name="row">Specifies the index of the row of the cell referenced.</param>
        /// <param name="col">Specifies the index of the column of the cell referenced.</param>
        private string getCellValueString(int row, int col)
        {
            string MethodName = "::getCellValueString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            if (this.Rows.Count <= row || this.Columns.Count <= col)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return string.Empty;
            }

            // The cast throws InvalidCastException for non-string content, such as the bool in a
            // check box cell, and nothing here catches it.
            return (string)this.Rows[row].Cells[col].Value;

            #endregion implementation
        }

        #endregion cell value getters

        /// <summary>
        /// only intended to be called by potentially unchecked clients of the API
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        private void clearCellErrorState(int row, int col)
        {
            string MethodName = "::clearCellErrorState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            // Only the row is tested here; setCellColor checks row and column again and logs a
            // column past the end.
            if (!(row < this.Rows.Count))
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return;
            }
            setCellColor(row, col, DefaultColor);
        }
        /// <summary>
        /// only intended to be called by potentially unchecked clients of the API
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        private void setCellWarningState(int row, int col)
        {
            string MethodName = "::setCellWarningState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            if (!(row < this.Rows.Count))
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return;
            }
            setCellColor(row, col, WarningColor);
        }
        /// <summary>
        /// only intended to be called by potentially unchecked clients of the API
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        private void setCellErrorState(int row, int col)
        {
            string MethodName = "::setCellErrorState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            if (!(row < this.Rows.Count))
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    trEvents.Exception,
                    className + MethodName);
                return;
            }
            setCellColor(row, col, ErrorColor);
        }

        /// <summary>
        /// conversion routine used in various places
        /// </summary>
        /// <param name="value"></param>
        private string booleanToYesNo(bool value)
        {
            string MethodName = "::booleanToYesNo";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            string returnValue = "no";
            if (value)
            {
                returnValue = "yes";
            }
            return returnValue;
        }

        /// <summary>
        /// contains items to be disposed
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// override to the <see cref="DataGridView"/> method
        /// called by modified accessor methods
        /// </summary>
        /// <param name="disposing">True when arbitrary disposal initiated</param>
        protected override void Dispose(bool disposing)
        {
            // components holds whatever was added to the designer container and is disposed before
            // the base grid.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// constructor helper method
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.AllowUserToResizeRows = false;
            this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.BackgroundColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ColumnHeadersHeight = 15;
            this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.Dock = DockStyle.Top;
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.MultiSelect = false;
            this.Name = InheritableDataGridView.className;
            this.ReadOnly = true;
            this.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.RowHeadersVisible = false;
            dataGridViewCellStyle1.BackColor = Color.White;
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = Color.White;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            this.RowsDefaultCellStyle = dataGridViewCellStyle1;
            this.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.Size = new System.Drawing.Size(421, 186);
            this.TabIndex = 21;
            this.TabStop = false;

            ErrorColor = Color.Red;
            WarningColor = Color.Yellow;
            DefaultColor = Color.White;
        }

        #endregion methods
    }
}
