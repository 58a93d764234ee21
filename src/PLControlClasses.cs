/*
 * Subclassed WinForms controls that add enable, validation and input rules to the standard ones.
 * The grid cell classes paint themselves greyed or flagged when a per-cell flag is off, and the
 * matching column classes install them as cell templates so new rows get them. The combo box,
 * numeric up-down and text box intercept messages, key presses or focus loss: input is swallowed
 * or leaving is cancelled by refocusing the control and raising LeaveCanceled, and LeaveSucceeded
 * is raised otherwise. The sorted binding list sorts its backing list by a property descriptor.
 * The tree view keeps check marks consistent between parents and children, and uses shared flags
 * between mouse-down, expand/collapse and double-click handlers to decide which of those to
 * suppress.
 */
namespace NorroRix.UserControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// Button cell with two drawing flags; Enabled is tested first, so a disabled cell is drawn
    /// disabled whatever IsValid holds.
    /// </summary>
    public class clsDataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        private bool _Enabled = true;
        /// <summary>
        /// When false on an enabled cell, Paint draws a normal button with red text instead of the
        /// default look.
        /// </summary>
        private bool _IsValid = true;
        public clsDataGridViewDisableButtonCell()
            : base()
        {
            this._Enabled = true;
        }
        /// <summary>
        /// Takes over painting only when graphics and cellStyle are non-null and the cell is
        /// disabled or invalid, drawing background, border, button face and text in that order;
        /// every other case falls through to base.Paint.
        /// </summary>
        override protected void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if ((graphics != null) && (cellStyle != null))
            {
                if (!this._Enabled)
                {
                    // Each part is drawn only if its flag is in paintParts, so a partial repaint
                    // such as border-only leaves the other parts untouched.
                    if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                    {
                        using (SolidBrush backBrush = new SolidBrush(cellStyle.BackColor))
                        {
                            graphics.FillRectangle(backBrush, cellBounds);
                        }
                    }

                    if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                    {
                        this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                    }

                    // The button is inset by the border widths. For example, cellBounds (10, 20,
                    // 100, 30) with a BorderWidths result of X=1, Y=1, Width=1, Height=1 gives
                    // rect (11, 21, 99, 29).
                    Rectangle rect = cellBounds;
                    Rectangle borderRect = this.BorderWidths(advancedBorderStyle);
                    rect.X += borderRect.X;
                    rect.Y += borderRect.Y;
                    rect.Height -= borderRect.Height;
                    rect.Width -= borderRect.Width;

                    ButtonRenderer.DrawButton(graphics, rect, PushButtonState.Disabled);

                    // Only string formatted values are drawn; any other value leaves the button
                    // blank. The text uses the owning grid's font, so the cell must belong to a
                    // DataGridView here.
                    string PaintText = this.FormattedValue as string;
                    if (PaintText != null)
                    {
                        TextRenderer.DrawText(graphics, PaintText, this.DataGridView.Font, rect, SystemColors.GrayText);
                    }

                    // Returning here keeps base.Paint from drawing the default button over the
                    // disabled one.
                    return;
                }

                if (!this._IsValid)
                {
                    if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                    {
                        using (SolidBrush backBrush = new SolidBrush(cellStyle.BackColor))
                        {
                            graphics.FillRectangle(backBrush, cellBounds);
                        }
                    }

                    if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                    {
                        this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                    }

                    Rectangle rect = cellBounds;
                    Rectangle borderRect = this.BorderWidths(advancedBorderStyle);
                    rect.X += borderRect.X;
                    rect.Y += borderRect.Y;
                    rect.Height -= borderRect.Height;
                    rect.Width -= borderRect.Width;

                    ButtonRenderer.DrawButton(graphics, rect, PushButtonState.Normal);

                    string PaintText = this.FormattedValue as string;
                    if (PaintText != null)
                    {
                        TextRenderer.DrawText(graphics, PaintText, this.DataGridView.Font, rect, Color.Red);
                    }

                    return;
                }
            }

            // Reached for enabled and valid cells, and whenever graphics or cellStyle is null.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }

        /// <summary>
        /// The setter only stores the flag; the new look shows the next time the grid paints this
        /// cell.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                this._Enabled = value;
            }
        }

        public bool IsValid
        {
            get
            {
                return this._IsValid;
            }
            set
            {
                this._IsValid = value;
            }
        }

        /// <summary>
        /// The grid copies the column's CellTemplate through Clone, so both flags must be copied
        /// here or new cells would start with the defaults.
        /// </summary>
        public override object Clone()
        {
            clsDataGridViewDisableButtonCell retCell = (clsDataGridViewDisableButtonCell)base.Clone();
            retCell.Enabled = this.Enabled;
            retCell.IsValid = this.IsValid;
            return retCell;
        }
    }


    /// <summary>
    /// Column whose template cell is the disable-capable button cell, so each row added through it
    /// gets Enabled and IsValid.
    /// </summary>
    public class clsDataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public clsDataGridViewDisableButtonColumn()
        {
            this.CellTemplate = new clsDataGridViewDisableButtonCell();
        }
    }

    /// <summary>
    /// Check box cell that treats a cleared Enabled flag and ReadOnly alike: the value cannot
    /// change and the box is drawn disabled.
    /// </summary>
    public class clsDataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        private bool _Enabled = true;
        public clsDataGridViewDisableCheckBoxCell()
            : base()
        {
        }
        /// <summary>
        /// Returns true without storing anything while disabled or read-only, so the grid treats
        /// the edit as accepted while the value stays unchanged.
        /// </summary>
        protected override bool SetValue(int rowIndex, object value)
        {
            if (!this.Enabled || this.ReadOnly)
            {
                return true;
            }

            return base.SetValue(rowIndex, value);
        }

        /// <summary>
        /// Same structure as the button cell's Paint, but the greyed drawing is also used for
        /// read-only cells.
        /// </summary>
        override protected void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if ((graphics != null) && (cellStyle != null))
            {
                if (!this.Enabled || this.ReadOnly)
                {
                    if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                    {
                        using (SolidBrush backBrush = new SolidBrush(cellStyle.BackColor))
                        {
                            graphics.FillRectangle(backBrush, cellBounds);
                        }
                    }

                    if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                    {
                        this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                    }

                    // Centres a 14 by 14 area in the cell. For example, a cell at X=0 with Width
                    // 100 and Height 22 gives p = (43, 4).
                    Point p = new Point(cellBounds.X, cellBounds.Y);

                    p.X += (cellBounds.Width - 14) / 2;
                    p.Y += (cellBounds.Height - 14) / 2;

                    bool bChecked = false;
                    // Drawn checked only when FormattedValue is a bool holding true; null or any
                    // non-bool value is drawn unchecked.
                    if ((this.FormattedValue is bool) && bool.TryParse(this.FormattedValue.ToString(), out bChecked))
                    {
                        CheckBoxRenderer.DrawCheckBox(graphics, p, bChecked ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
                    }
                    else
                    {
                        CheckBoxRenderer.DrawCheckBox(graphics, p, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
                    }

                    return;
                }
            }

            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }

        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                this._Enabled = value;
            }
        }

        /// <summary>
        /// Copies Enabled into template clones; ReadOnly is left to base.Clone.
        /// </summary>
        public override object Clone()
        {
            clsDataGridViewDisableCheckBoxCell retCell = (clsDataGridViewDisableCheckBoxCell)base.Clone();
            retCell.Enabled = this._Enabled;
            return retCell;
        }
    }

    /// <summary>
    /// Column whose template cell is the disable-capable check box cell.
    /// </summary>
    public class clsDataGridViewDisableCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public clsDataGridViewDisableCheckBoxColumn()
        {
            this.CellTemplate = new clsDataGridViewDisableCheckBoxCell();
        }
    }

    /// <summary>
    /// Combo box that can refuse to open: while AllowDropDown is false, keyboard, mouse-button and
    /// wheel input is dropped and OpenDialog is raised instead.
    /// </summary>
    public class PLComboBox : ComboBox
    {
        /// <summary>
        /// Standard Windows message identifiers for key-down, left/right/middle button down and
        /// double-click, and mouse wheel.
        /// </summary>
        private const int
            KEYDOWN = 0x0100,
            LBUTTONDOWN = 0x0201, LBUTTONDBLCLK = 0x0203,
            RBUTTONDOWN = 0x0204, RBUTTONDBLCLK = 0x0206,
            MBUTTONDOWN = 0x0207, MBUTTONDBLCLK = 0x0209,
            MOUSEWHEEL = 0x020A;

        /// <summary>
        /// Messages blocked while AllowDropDown is false; filled once in the constructor.
        /// </summary>
        private List<int> WND_PROC_MSG;

        public PLComboBox()
        {
            // Set here so the runtime value matches the designer's DefaultValue(true).
            this.AllowDropDown = true;
            this.WND_PROC_MSG = new List<int> { KEYDOWN, LBUTTONDBLCLK, LBUTTONDOWN, RBUTTONDBLCLK, RBUTTONDOWN, MBUTTONDBLCLK, MBUTTONDOWN, MOUSEWHEEL };
        }

        /// <summary>
        /// A blocked message never reaches base.WndProc, so the control does not drop down, change
        /// selection or scroll. OpenDialog is raised once per blocked message, so repeated
        /// key-downs or several clicks each raise it again.
        /// </summary>
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message m)
        {
            bool SendMsg = true;
            if (!this.AllowDropDown)
            {
                if (this.WND_PROC_MSG.Contains(m.Msg))
                {
                    SendMsg = false;
                }
            }
            if (SendMsg)
            {
                base.WndProc(ref m);
            }
            else
            {
                OpenDialog?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Read on every message; changing it takes effect from the next message without other
        /// setup.
        /// </summary>
        [Category("Behavior"), DefaultValue(true), Description("Indicates whether the ComboBox will DropDown")]
        public bool AllowDropDown { get; set; }

        /// <summary>
        /// Raised with the sender set to this combo box and empty event arguments.
        /// </summary>
        [Category("Behavior"), Description("Event raised when AllowDropDown is disabled and a dropdown occurs")]
        public event EventHandler OpenDialog;
    }

    /// <summary>
    /// Numeric up-down that refuses to lose focus when Value does not match the last text the user
    /// produced. Text is snapshotted on enter, key-up, mouse-up and wheel; on leave the snapshot is
    /// parsed and compared with Value.
    /// </summary>
    public class PLNumericUpDown : NumericUpDown
    {
        /// <summary>
        /// Last text snapshot; only updated while ReturnFocusIfInvalid is true.
        /// </summary>
        private string _PrevStringVal = "";
        private bool _ReturnFocusIfInvalid = true;

        public PLNumericUpDown()
            : base()
        { }
        private void PLNumericUpDown_Enter()
        {
            this._PrevStringVal = base.Text;
        }

        private void PLNumericUpDown_KeyUp()
        {
            this._PrevStringVal = base.Text;
        }

        /// <summary>
        /// Returns false, after refocusing and raising LeaveCanceled, when Value differs from the
        /// parsed snapshot. For example, snapshot "150" with Value read back as 100 cancels;
        /// snapshot "42" with Value 42 succeeds.
        /// </summary>
        private bool PLNumericUpDown_Leave(EventArgs e)
        {
            if (!this.ReturnFocusIfInvalid)
                return true;

            decimal CurrValue = base.Value;
            // Minimum - 1 lies outside the range Value is kept in, so an unparseable snapshot
            // always counts as a mismatch and cancels the leave.
            decimal PrevValue = this.Minimum - 1;

            if (this.Hexadecimal)
            {
                // Hexadecimal mode parses the snapshot as a hex integer, so "1F" becomes 31 before
                // the comparison.
                int retVal = (int)this.Minimum - 1;

                if (!int.TryParse(this._PrevStringVal, System.Globalization.NumberStyles.HexNumber, null, out retVal))
                {
                    retVal = (int)this.Minimum - 1;
                }
                PrevValue = retVal;
            }
            else
            {
                // Parses with the current culture and number style, which accepts thousands
                // separators, so a displayed "1,000" compares as 1000 under such a culture.
                if (!decimal.TryParse(this._PrevStringVal, out PrevValue))
                {
                    PrevValue = this.Minimum - 1;
                }
            }

            if (CurrValue != PrevValue)
            {
                this.OnLeaveCanceled(e);
                return false;
            }

            this.OnLeaveSucceeded(e);
            return true;
        }

        private void PLNumericUpDown_MouseUp()
        {
            this._PrevStringVal = base.Text;
        }

        private void PLNumericUpDown_MouseWheel()
        {
            this._PrevStringVal = base.Text;
        }

        /// <summary>
        /// Refocuses, selects all text so typing replaces it, then raises LeaveCanceled.
        /// </summary>
        protected virtual void OnLeaveCanceled(EventArgs e)
        {
            this.Focus();
            this.Select(0, this.Text.Length);

            if (LeaveCanceled != null)
            {
                LeaveCanceled(this, e);
            }
        }

        protected virtual void OnLeaveSucceeded(EventArgs e)
        {
            if (LeaveSucceeded != null)
            {
                LeaveSucceeded(this, e);
            }
        }

        /// <summary>
        /// Snapshot is taken after base handling so it holds the text shown on entry.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            if (this.ReturnFocusIfInvalid)
                this.PLNumericUpDown_Enter();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (this.ReturnFocusIfInvalid)
                this.PLNumericUpDown_KeyUp();
        }

        /// <summary>
        /// base.OnLeave, and with it the Leave event, runs only when the check passes.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            if (this.PLNumericUpDown_Leave(e))
                base.OnLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);

            if (this.ReturnFocusIfInvalid)
                this.PLNumericUpDown_MouseUp();
        }

        /// <summary>
        /// Wheel changes alter Text, so the snapshot is refreshed after base has applied the step.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            if (this.ReturnFocusIfInvalid)
                this.PLNumericUpDown_MouseWheel();
        }

        /// <summary>
        /// When false, no snapshots are taken and leaving always succeeds without raising
        /// LeaveSucceeded.
        /// </summary>
        [Category("Behavior"), DefaultValue(true), Description("Indicates whether focus is returned if the value is invalid")]
        public bool ReturnFocusIfInvalid
        {
            get
            {
                return this._ReturnFocusIfInvalid;
            }
            set
            {
                this._ReturnFocusIfInvalid = value;
            }
        }

        [Category("Focus"), Description("Event raised when Focus Leave is canceled")]
        public event EventHandler LeaveCanceled;

        [Category("Focus"), Description("Event raised when Focus Leave is successful")]
        public event EventHandler LeaveSucceeded;
    }

    /// <summary>
    /// BindingList that supports sorting by one property in either direction by reordering its
    /// backing list in place.
    /// </summary>
    public class PLSortedBindingList<T> : BindingList<T>
    {
        private ListSortDirection sortDirection;
        private PropertyDescriptor sortProperty;

        protected override bool SupportsSortingCore
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Recomputed on every read by scanning adjacent pairs with the same null and direction
        /// rules as the sort. With no sort property set, every pair is skipped and true is
        /// returned.
        /// </summary>
        protected override bool IsSortedCore
        {
            get
            {
                bool bIsSorted = true;
                for (int i = 0; i < this.Items.Count - 1; i++)
                {
                    T item1 = this.Items[i];
                    T item2 = this.Items[i + 1];

                    PropertyDescriptor prop = SortPropertyCore;
                    if (prop != null)
                    {
                        object value1;
                        if (item1 == null)
                            value1 = null;
                        else
                            value1 = prop.GetValue(item1);

                        object value2;
                        if (item2 == null)
                            value2 = null;
                        else
                            value2 = prop.GetValue(item2);

                        int comparisonResult;
                        // Null values order before non-null ones ascending, so values (null, 3)
                        // compare as -1 and are in order.
                        if (value1 == null)
                        {
                            comparisonResult = value2 == null ? 0 : -1;
                        }
                        else if (value2 == null)
                        {
                            comparisonResult = 1;
                        }
                        else
                        {
                            // Comparer.Default needs the values to be comparable to each other and
                            // throws otherwise.
                            comparisonResult = Comparer.Default.Compare(value1, value2);
                        }

                        // Descending flips the sign, so (5, 3) compares as -1 and counts as in
                        // order.
                        if (SortDirectionCore == ListSortDirection.Descending)
                        {
                            comparisonResult = -comparisonResult;
                        }

                        if (comparisonResult > 0)
                        { 
                            bIsSorted = false;
                            break;
                        }
                    }
                }

                return bIsSorted;
            }
        }
        protected override ListSortDirection SortDirectionCore
        {
            get
            {
                return this.sortDirection;
            }
        }
        protected override PropertyDescriptor SortPropertyCore
        {
            get
            {
                return this.sortProperty;
            }
        }

        /// <summary>
        /// Stores the property and direction first, since the comparison delegate reads the fields.
        /// The class declares no constructor, so the backing list comes from the parameterless base
        /// constructor, a List&lt;T&gt;, and the cast holds. List&lt;T&gt;.Sort is not stable, so
        /// items with equal keys may change relative order.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            this.sortProperty = prop;
            this.sortDirection = direction;

            ((List<T>)this.Items).Sort(delegate (T lhs, T rhs)
            {
                if (this.sortProperty != null)
                {
                    object value1;
                    if (lhs == null)
                        value1 = null;
                    else
                        value1 = this.sortProperty.GetValue(lhs);

                    object value2;
                    if (rhs == null)
                        value2 = null;
                    else
                        value2 = this.sortProperty.GetValue(rhs);

                    int result;
                    if (value1 == null)
                    {
                        result = value2 == null ? 0 : -1;
                    }
                    else if (value2 == null)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = Comparer.Default.Compare(value1, value2);
                    }

                    if (this.sortDirection == ListSortDirection.Descending)
                    {
                        result = -result;
                    }
                    return result;
                }
                else
                {
                    return 0;
                }
            });

            // A Reset notification with index -1 makes bound controls reload every row instead of
            // tracking single moves.
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Only clears the sort settings; items keep their sorted order and no ListChanged event is
        /// raised.
        /// </summary>
        protected override void RemoveSortCore()
        {
            this.sortDirection = ListSortDirection.Ascending;
            this.sortProperty = null;
        }
    }

    /// <summary>
    /// Text box with two styles: free text checked against a user regular expression, or one IP
    /// address octet with digit-only typing, automatic advance to NextIPTextBox, and a fixed 0-255
    /// pattern. Leaving is cancelled while the text does not match.
    /// </summary>
    public class PLTextBox : TextBox
    {
        private string _RegExString = "";
        private bool _ReturnFocusIfInvalid = true;
        private TextBoxType _TxtBoxType = TextBoxType.RegularExpression;

        /// <summary>
        /// Focus target for the IP style; returned only while the style is IPAddress.
        /// </summary>
        private Control _NextControl = null;

        public PLTextBox()
        { }

        /// <summary>
        /// Refocuses and selects all text before raising LeaveCanceled, so the user can retype the
        /// rejected value at once.
        /// </summary>
        protected virtual void OnLeaveCanceled(EventArgs e)
        {
            this.Focus();
            this.SelectionStart = 0;
            this.SelectionLength = this.TextLength;

            if (LeaveCanceled != null)
            {
                LeaveCanceled(this, e);
            }
        }

        protected virtual void OnLeaveSucceeded(EventArgs e)
        {
            if (LeaveSucceeded != null)
            {
                LeaveSucceeded(this, e);
            }
        }

        /// <summary>
        /// Does nothing outside the IP style, since NextIPTextBox then returns null.
        /// </summary>
        private void MoveToNextControl()
        {
            if (this.NextIPTextBox != null)
                this.NextIPTextBox.Focus();
        }

        /// <summary>
        /// In the IP style the whole octet is selected on focus, so the next digit replaces it.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            switch (this._TxtBoxType)
            {
                case TextBoxType.IPAddress:
                    {
                        base.OnGotFocus(e);
                        this.SelectionStart = 0;
                        this.SelectionLength = this.TextLength;
                        break;
                    }
                default:
                    {
                        base.OnGotFocus(e);
                        break;
                    }
            }
        }

        /// <summary>
        /// In the IP style base.OnKeyPress is not called, so KeyPress subscribers get no events
        /// there.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            switch (this._TxtBoxType)
            {
                case TextBoxType.IPAddress:
                    {
                        this.IPAddress_KeyPress(e);
                        break;
                    }
                default:
                    {
                        base.OnKeyPress(e);
                        break;
                    }
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            if (this.PLTextBoxFocusLeave(e))
                base.OnLeave(e);
        }

        /// <summary>
        /// In the IP style base.OnTextChanged is not called, so TextChanged subscribers are not
        /// notified there.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            switch (this._TxtBoxType)
            {
                case TextBoxType.IPAddress:
                    {
                        this.IPAddress_TextChanged();
                        break;
                    }
                default:
                    {
                        base.OnTextChanged(e);
                        break;
                    }
            }
        }

        /// <summary>
        /// Accepts backspace (8) and digits '0'-'9' (48-57) only while the unselected text is under
        /// three characters. For example, "25" with no selection accepts a digit, and "255" fully
        /// selected also does because 3 - 3 = 0.
        /// </summary>
        private void IPAddress_KeyPress(KeyPressEventArgs e)
        {
            if ((e.KeyChar != 8) &&
               ((e.KeyChar < 48) || (e.KeyChar > 57) || ((this.Text.Length - this.SelectionLength) >= 3)))
            {
                e.Handled = true;
            }

            // A '.' is itself rejected above, but it still moves focus to the next octet box.
            if (e.KeyChar == '.')
            {
                this.MoveToNextControl();
            }
        }

        /// <summary>
        /// Runs on any text change, including a programmatic one, so setting a three-character
        /// value also moves focus on.
        /// </summary>
        private void IPAddress_TextChanged()
        {
            if (this.TextLength == 3)
            {
                this.MoveToNextControl();
            }
        }

        /// <summary>
        /// ReturnFocusIfInvalid is always true in the IP style, so validation cannot be skipped
        /// there.
        /// </summary>
        private bool PLTextBoxFocusLeave(EventArgs e)
        {
            if (!this.ReturnFocusIfInvalid)
                return true;

            if (!this.IsValid)
            {
                this.OnLeaveCanceled(e);
                return false;
            }

            this.OnLeaveSucceeded(e);
            return true;
        }

        [Category("Behavior"), DefaultValue(TextBoxType.RegularExpression), Description("Determines the functionality of the TextBox")]
        public TextBoxType TextBoxStyle
        {
            get
            {
                return this._TxtBoxType;
            }
            set
            {
                this._TxtBoxType = value;
            }
        }

        /// <summary>
        /// Reading this has a side effect in the IP style: empty text is replaced by "0" and counts
        /// as valid. A new Regex is built on each read, and any exception, including an invalid
        /// pattern, yields false.
        /// </summary>
        [Browsable(false)]
        public bool IsValid
        {
            get
            {
                try
                {
                    switch (this.TextBoxStyle)
                    {
                        case TextBoxType.IPAddress:
                            {
                                if (string.IsNullOrEmpty(this.Text))
                                {
                                    this.Text = "0";
                                    return true;
                                }

                                // The anchored pattern must match the whole octet. For example,
                                // "255" passes while "256" and "07" fail.
                                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(this.RegularExpressionString);
                                return regex.Match(this.Text).Success;
                            }
                        default:
                            {
                                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(this.RegularExpressionString);
                                return regex.Match(this.Text).Success;
                            }
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The setter stores the control in every style, but the getter returns it only in the IP
        /// style.
        /// </summary>
        [Category("Behavior"), DefaultValue(typeof(Control), "(none)"), Description("Determines the Next Control to be selected after this IP quartet is complete")]
        public Control NextIPTextBox
        {
            get
            {
                switch (this.TextBoxStyle)
                {
                    case TextBoxType.IPAddress:
                        return this._NextControl;
                    default:
                        return null;
                }
            }
            set
            {
                this._NextControl = value;

            }
        }

        /// <summary>
        /// The IP style ignores the stored pattern and returns the fixed octet pattern. The setter
        /// keeps the previous pattern when the new one does not compile, including a null value.
        /// </summary>
        [Category("Behavior"), DefaultValue(1), Description("Determines the Regular Expression string for validation.  This is only editable if TextBoxStyle is RegularExpression")]
        public string RegularExpressionString
        {
            get
            {
                switch (this.TextBoxStyle)
                {
                    case TextBoxType.IPAddress:
                        return "^([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])$";
                    default:
                        return this._RegExString;
                }
            }
            set
            {
                try
                {
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(value);
                    this._RegExString = regex.ToString();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Forced to true in the IP style; the stored value applies only to the other style.
        /// </summary>
        [Category("Behavior"), DefaultValue(true), Description("Indicates whether focus is returned if the value is invalid.  This is only editable if TextBoxStyle is RegularExpression")]
        public bool ReturnFocusIfInvalid
        {
            get
            {
                switch (this.TextBoxStyle)
                {
                    case TextBoxType.IPAddress:
                        return true;
                    default:
                        return this._ReturnFocusIfInvalid;
                }
            }
            set
            {
                this._ReturnFocusIfInvalid = value;
            }
        }

        /// <summary>
        /// Clipboard shortcuts are off in the IP style, so paste cannot insert text past the
        /// key-press filter.
        /// </summary>
        public override bool ShortcutsEnabled
        {
            get
            {
                switch (this.TextBoxStyle)
                {
                    case TextBoxType.IPAddress:
                        return false;
                    default:
                        return base.ShortcutsEnabled;
                }
            }
            set
            {
                base.ShortcutsEnabled = value;
            }
        }

        [Category("Focus"), Description("Event raised when Focus Leave is canceled")]
        public event EventHandler LeaveCanceled;

        [Category("Focus"), Description("Event raised when Focus Leave succeeded")]
        public event EventHandler LeaveSucceeded;
    }

    /// <summary>
    /// Tree view with opt-in check propagation, select-on-press and double-click handling. Private
    /// flags shared by the mouse, expand/collapse and check overrides carry state between events.
    /// </summary>
    public class PLTreeview : TreeView
    {
        private bool _bEnhancedChecking = false;
        private bool _bEnhancedDoubleClick = false;
        private bool _bEnhancedSelect = false;
        private bool _bIgnoreDoubleClick = false;
        private bool _bIgnoreExpandCollapse = false;
        /// <summary>
        /// Set while this class changes Checked on other nodes, so the AfterCheck events that
        /// causes skip the cascades already being handled.
        /// </summary>
        private bool _bInternalCall = false;
        /// <summary>
        /// One-shot override read and cleared by the next before-expand or before-collapse check.
        /// </summary>
        private bool _bOverrideExpandCollapse = false;

        public PLTreeview()
        { }

        /// <summary>
        /// EnhancedDoubleClick is turned off while EnsureVisible expands ancestors, so those
        /// expansions are neither cancelled nor counted as a user expand/collapse. The flag is then
        /// restored.
        /// </summary>
        public void ForceTreeNodeVisible(TreeNode tn)
        {
            if (tn == null)
            {
                return;
            }

            // Ignore our custom double-clicking code
            bool bEDC = this._bEnhancedDoubleClick;
            this._bEnhancedDoubleClick = false;
            // Update the user interface if necessary
            tn.EnsureVisible();
            // Restore state
            this._bEnhancedDoubleClick = bEDC;
        }

        /// <summary>
        /// Propagation runs after base, so AfterCheck subscribers see the clicked node before the
        /// cascade changes others.
        /// </summary>
        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);

            if (this._bEnhancedChecking)
                this.TreeView_AfterCheck(e);
        }
        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);

            this.TreeView_AfterExpandCollapse();
        }
        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);

            this.TreeView_AfterExpandCollapse();
        }

        /// <summary>
        /// When the handler cancels, base is skipped, so BeforeCollapse subscribers are not
        /// notified.
        /// </summary>
        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            if (this.TreeView_BeforeExpandCollapse(e))
                base.OnBeforeCollapse(e);
        }
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            if (this.TreeView_BeforeExpandCollapse(e))
                base.OnBeforeExpand(e);
        }

        /// <summary>
        /// A suppressed double-click never reaches base, so MouseDoubleClick is not raised.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (this.TreeView_MouseDoubleClick(e))
                base.OnMouseDoubleClick(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            this.TreeView_MouseDown(e);
        }

        /// <summary>
        /// Setting Checked on another node raises AfterCheck again, so this handler recurses.
        /// Checking a node checks its parent once every sibling is checked, climbing further
        /// through the parent's own handler, then checks all children downward. Unchecking a node
        /// unchecks every ancestor and then all children.
        /// </summary>
        private void TreeView_AfterCheck(TreeViewEventArgs e)
        {
            TreeNode tn = e.Node.Parent;

            if (e.Node.Checked)
            {
                // If all siblings are checked, then check the parent
                if ((tn != null) && (!tn.Checked))
                {
                    // For example, with parent P holding A and B and only A checked, checking B
                    // leaves every sibling checked, so P is checked.
                    bool bCheckUpline = true;

                    foreach (TreeNode tnSibling in tn.Nodes)
                    {
                        if (!tnSibling.Checked)
                        {
                            bCheckUpline = false;
                            break;
                        }
                    }

                    if (bCheckUpline)
                    {
                        // We need this in case clear checked is uplined below
                        if (this._bInternalCall)
                        {
                            tn.Checked = true;
                        }
                        else
                        {
                            this._bInternalCall = true;
                            tn.Checked = true;
                            this._bInternalCall = false;
                        }
                    }
                }
                // Do not bother to iterate children if bInternalCall!  They were checked elsewhere
                if (this._bInternalCall)
                    return;

                // If a parent is checked, then all children are checked
                foreach (TreeNode tnChild in e.Node.Nodes)
                {
                    if (!tnChild.Checked)
                        tnChild.Checked = true;
                }
            }
            else
            {
                // Do not bother to iterate parents if bInternalCall!  They were unchecked elsewhere
                if (this._bInternalCall)
                    return;

                // If a child is unchecked, then all parents are unchecked
                if ((tn != null) && tn.Checked)
                {
                    // Ancestors are unchecked with the flag set, so their handlers return early
                    // and do not uncheck their other children.
                    this._bInternalCall = true;

                    while (tn != null)
                    {
                        tn.Checked = false;
                        tn = tn.Parent;
                    }

                    this._bInternalCall = false;
                }
                // Each child unchecked here runs the handler again with the flag clear, so the
                // whole subtree is unchecked. Its parent is already unchecked, so it does not
                // climb again.
                foreach (TreeNode tnChild in e.Node.Nodes)
                {
                    if (tnChild.Checked)
                        tnChild.Checked = false;
                }
            }
        }

        /// <summary>
        /// Cancels the expand or collapse when the last press set _bIgnoreExpandCollapse, unless
        /// OverrideExpandCollapse was set. The override is cleared on every call, so it lets
        /// through exactly one change.
        /// </summary>
        private bool TreeView_BeforeExpandCollapse(TreeViewCancelEventArgs e)
        {
            if (!this._bEnhancedDoubleClick)
                return true;

            if (!this._bOverrideExpandCollapse)
                e.Cancel = this._bIgnoreExpandCollapse;

            this._bOverrideExpandCollapse = false;
            return !e.Cancel;
        }
        /// <summary>
        /// Marks that an expand or collapse happened since the last press, so the double-click that
        /// follows is suppressed.
        /// </summary>
        private void TreeView_AfterExpandCollapse()
        {
            if (!this._bEnhancedDoubleClick)
                return;

            this._bIgnoreDoubleClick = true;
        }

        /// <summary>
        /// With the feature on, only left-button double-clicks that did not follow an expand or
        /// collapse are passed on.
        /// </summary>
        private bool TreeView_MouseDoubleClick(MouseEventArgs e)
        {
            if (!this._bEnhancedDoubleClick)
                return true;

            return ((e.Button == MouseButtons.Left) && !this._bIgnoreDoubleClick);
        }
        /// <summary>
        /// With EnhancedSelect, any button press selects the node under the pointer, and a press on
        /// empty space sets SelectedNode to null.
        /// </summary>
        private void TreeView_MouseDown(MouseEventArgs e)
        {
            if (this._bEnhancedSelect)
            {
                Point pt = new Point(e.X, e.Y);
                TreeNode tn = this.GetNodeAt(pt);
                this.SelectedNode = tn;
            }

            if (this._bEnhancedDoubleClick)
            {
                if (e.Button != MouseButtons.Left)
                    return;

                // A repeated left press (Clicks > 1) with no expand or collapse since the previous
                // press marks the coming expand/collapse to be cancelled. Each left press clears
                // the double-click suppression.
                this._bIgnoreExpandCollapse = (!this._bIgnoreDoubleClick && (e.Clicks > 1));
                this._bIgnoreDoubleClick = false;
            }

        }

        /// <summary>
        /// Read on each AfterCheck; toggling it does not retouch existing check marks.
        /// </summary>
        [Category("Behavior"), DefaultValue(false), Description("Indicates whether checking will propagate to other nodes")]
        public bool EnhancedChecking
        {
            get { return this._bEnhancedChecking; }
            set { this._bEnhancedChecking = value; }
        }

        [Category("Behavior"), DefaultValue(false), Description("Indicates whether double clicking the expand/collapse button will fire the MouseDoubleClick event")]
        public bool EnhancedDoubleClick
        {
            get
            {
                return this._bEnhancedDoubleClick;
            }
            set
            {
                this._bEnhancedDoubleClick = value;
            }
        }

        [Category("Behavior"), DefaultValue(false), Description("Indicates whether Enhanced Select Feature is enabled")]
        public bool EnhancedSelect
        {
            get
            {
                return this._bEnhancedSelect;
            }
            set
            {
                this._bEnhancedSelect = value;
            }
        }

        /// <summary>
        /// Set to true before expanding or collapsing in code to get past the double-click
        /// suppression once; hidden from the designer.
        /// </summary>
        [Browsable(false)]
        public bool OverrideExpandCollapse
        {
            get
            {
                return this._bOverrideExpandCollapse;
            }
            set
            {
                this._bOverrideExpandCollapse = value;
            }
        }
    }
}
