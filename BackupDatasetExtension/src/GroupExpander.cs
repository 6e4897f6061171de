namespace BackupDatasetExtension
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Defines a group for configuration.
    /// </summary>
    public class GroupExpander : ContentControl
    {
        /// <summary>
        /// Defines the Header property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the SubHeader property.
        /// </summary>
        public static readonly DependencyProperty SubHeaderProperty = DependencyProperty.Register("SubHeader", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the More property.
        /// </summary>
        public static readonly DependencyProperty MoreProperty = DependencyProperty.Register("More", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the Less property.
        /// </summary>
        public static readonly DependencyProperty LessProperty = DependencyProperty.Register("Less", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the Helper1 property.
        /// </summary>
        public static readonly DependencyProperty Helper1Property = DependencyProperty.Register("Helper1", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the Helper1Visibility property.
        /// </summary>
        public static readonly DependencyProperty Helper1VisibilityProperty = DependencyProperty.Register("Helper1Visibility", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the Helper2 property.
        /// </summary>
        public static readonly DependencyProperty Helper2Property = DependencyProperty.Register("Helper2", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the Helper2Visibility property.
        /// </summary>
        public static readonly DependencyProperty Helper2VisibilityProperty = DependencyProperty.Register("Helper2Visibility", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the ConfigureContent property.
        /// </summary>
        public static readonly DependencyProperty ConfigureContentProperty = DependencyProperty.Register("ConfigureContent", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the ConfigureToolTip property.
        /// </summary>
        public static readonly DependencyProperty ConfigureToolTipProperty = DependencyProperty.Register("ConfigureToolTip", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the ConfigureIsEnabled property.
        /// </summary>
        public static readonly DependencyProperty ConfigureIsEnabledProperty = DependencyProperty.Register("ConfigureIsEnabled", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the ConfigureCursor property.
        /// </summary>
        public static readonly DependencyProperty ConfigureCursorProperty = DependencyProperty.Register("ConfigureCursor", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defines the ConfigureVisibility property.
        /// </summary>
        public static readonly DependencyProperty ConfigureVisibilityProperty = DependencyProperty.Register("ConfigureVisibility", typeof(string), typeof(GroupExpander), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Static constructor.
        /// </summary>
        static GroupExpander()
        {
            // WPF looks up a default style keyed to GroupExpander instead of ContentControl, and
            // the control's template comes only from that style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupExpander), new FrameworkPropertyMetadata(typeof(GroupExpander)));
        }

        /// <summary>
        /// Gets or sets the Header.
        /// </summary>
        public string Header
        {
            // These wrappers only call GetValue and SetValue. XAML, styles and bindings set the
            // dependency property directly and bypass the wrappers, so logic added here would not
            // always run. The name passed to Register must stay identical to the property name.
            get { return (string)this.GetValue(HeaderProperty); }
            // Setting a value here overrides any value coming from a style.
            set { this.SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SubHeader.
        /// </summary>
        public string SubHeader
        {
            get { return (string)this.GetValue(SubHeaderProperty); }
            set { this.SetValue(SubHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the More.
        /// </summary>
        public string More
        {
            get { return (string)this.GetValue(MoreProperty); }
            set { this.SetValue(MoreProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Less.
        /// </summary>
        public string Less
        {
            get { return (string)this.GetValue(LessProperty); }
            set { this.SetValue(LessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Helper1.
        /// </summary>
        public string Helper1
        {
            get { return (string)this.GetValue(Helper1Property); }
            set { this.SetValue(Helper1Property, value); }
        }

        /// <summary>
        /// Gets or sets the Helper1Visibility.
        /// </summary>
        public string Helper1Visibility
        {
            get { return (string)this.GetValue(Helper1VisibilityProperty); }
            // This value is held as text, not as a Visibility value, and it defaults to the empty
            // string rather than Visible.
            set { this.SetValue(Helper1VisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Helper2.
        /// </summary>
        public string Helper2
        {
            get { return (string)this.GetValue(Helper2Property); }
            set { this.SetValue(Helper2Property, value); }
        }

        /// <summary>
        /// Gets or sets the Helper2Visibility.
        /// </summary>
        public string Helper2Visibility
        {
            get { return (string)this.GetValue(Helper2VisibilityProperty); }
            set { this.SetValue(Helper2VisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ConfigureContent.
        /// </summary>
        public string ConfigureContent
        {
            get { return (string)this.GetValue(ConfigureContentProperty); }
            set { this.SetValue(ConfigureContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ConfigureToolTip.
        /// </summary>
        public string ConfigureToolTip
        {
            get { return (string)this.GetValue(ConfigureToolTipProperty); }
            set { this.SetValue(ConfigureToolTipProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ConfigureIsEnabled.
        /// </summary>
        public string ConfigureIsEnabled
        {
            // This value is also text, and it defaults to the empty string rather than "True".
            get { return (string)this.GetValue(ConfigureIsEnabledProperty); }
            set { this.SetValue(ConfigureIsEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ConfigureCursor.
        /// </summary>
        public string ConfigureCursor
        {
            // This value is text as well, not a Cursor object, and it starts empty.
            get { return (string)this.GetValue(ConfigureCursorProperty); }
            set { this.SetValue(ConfigureCursorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ConfigureVisibility.
        /// </summary>
        public string ConfigureVisibility
        {
            get { return (string)this.GetValue(ConfigureVisibilityProperty); }
            set { this.SetValue(ConfigureVisibilityProperty, value); }
        }
    }
}
