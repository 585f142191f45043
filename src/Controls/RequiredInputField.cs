/*
 * A labelled input control that builds a ComboBox or TextBox for its field type, puts it in the
 * grid's middle column, and shows a red message while the value is invalid. Every edit or
 * selection change calls Validate. Validate also returns the result, so callers can check the
 * field on demand. Until the first change or an explicit Validate call, the message stays hidden.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace melleVan.Controls
{
    /// <summary>
    /// Interaction logic for RequiredInputField.xaml
    /// </summary>
    public partial class RequiredInputField : UserControl
    {
        InputFieldType m_type;

        public FrameworkElement Element
        {
            get
            {
                return m_element;
            }
        }

        public string SampleText
        {
            // An empty string hides the hint line; any other text shows it in light gray below the
            // input.
            set
            {
                if (value.Length == 0)
                {
                    lblSample.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lblSample.Content = value;
                    lblSample.Visibility = Visibility.Visible;
                    lblSample.Foreground = new SolidColorBrush(Colors.LightGray);
                }
            }
        }

        /// <summary>
        /// Direct cast: asking for the wrong control type throws InvalidCastException.
        /// </summary>
        public ControlType GetValueControl<ControlType>() where ControlType : FrameworkElement
        {
            return (ControlType)m_element;
        }

        public RequiredInputField(InputFieldType type, string title) : this(type)
        {
            this.lblTitle.Content = title;
        }

        bool m_isValid = false;
        ValidationRule m_rule = null;
        FrameworkElement m_element = null;
        /// <summary>
        /// Selection and EditableSelection share a ComboBox and differ only in IsEditable. Any
        /// other type breaks into the debugger and leaves m_element null, so nothing is added to
        /// the grid.
        /// </summary>
        public RequiredInputField(InputFieldType type)
        {
            InitializeComponent();
            m_type = type;
            switch (type)
            {
                case InputFieldType.Selection:
                case InputFieldType.EditableSelection:
                    m_element = new ComboBox();
                    ((ComboBox)m_element).IsEditable = (type == InputFieldType.EditableSelection);
                    ((ComboBox)m_element).TextInput += new TextCompositionEventHandler(RequiredInputField_TextInput);
                    ((ComboBox)m_element).SelectionChanged += new SelectionChangedEventHandler(RequiredInputField_SelectionChanged);
                    break;
                case InputFieldType.Text:
                    m_element = new TextBox();
                    ((TextBox)m_element).TextChanged += new TextChangedEventHandler(RequiredInputField_TextChanged);
                    break;
                default:
                    Debugger.Break();
                        break;
            }
            if (m_element != null)
            {
                this.m_element.Height = 22;
                this.mainGrid.Children.Add(m_element);
                Grid.SetColumn(m_element, 1);
            }
        }

        void RequiredInputField_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        void RequiredInputField_TextInput(object sender, TextCompositionEventArgs e)
        {
            Validate();
        }

        void RequiredInputField_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Validate();
        }

        void UpdateState(bool valid, string error)
        {
            this.lblRequired.Content = error;
            // Hidden rather than Collapsed keeps the third column's width, so the layout does not
            // jump as validity changes.
            lblRequired.Visibility = (valid == false) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Starts invalid with the message "Required". Selection is valid once an item index is
        /// selected, and an editable selection also once text is typed. Text is valid with no rule set; otherwise the rule's result decides, and the
        /// rule's string error replaces the default message.
        /// </summary>
        public bool Validate()
        {
            bool valid = false;
            string error = "Required";
            switch (m_type)
            {
                case InputFieldType.Selection:
                    {
                        ComboBox cbx = GetValueControl<ComboBox>();
                        valid = (cbx.SelectedIndex != -1);
                    }
                    break;
                case InputFieldType.EditableSelection:
                    {
                        ComboBox cbx = GetValueControl<ComboBox>();
                        valid = (cbx.SelectedIndex != -1) || !string.IsNullOrEmpty(cbx.Text);
                    }

                    break;
                case InputFieldType.Text:
                    {
                        if (m_rule == null)
                            valid = true;
                        else
                        {
                            ValidationResult res = m_rule.Validate(((TextBox)m_element).Text, System.Globalization.CultureInfo.CurrentCulture);
                            if ((res.ErrorContent != null) && (res.ErrorContent is string))
                                error = res.ErrorContent as string;
                            valid = res.IsValid;
                        }
                    }
                    break;
            }

            UpdateState(valid, error);
            return valid;
        }

        /// <summary>
        /// Delegates to the single-argument overload.
        /// </summary>
        public void SetValidationRule(ValidationRule rule, DependencyProperty prop)
        {
            SetValidationRule(rule);
        }
        /// <summary>
        /// The new rule takes effect at the next Validate call and does not revalidate immediately.
        /// </summary>
        public void SetValidationRule(ValidationRule rule)
        {
            m_rule = rule;            
        }
    }
}
