using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts.StepHandling;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Diagnostics;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.WPF;
using Resources = Evvovik.PatientManagement.Resources.Properties.Resources;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Services.Diagnostic.SidexisGUI;
using Evvovik.Sidexis.Common.Resources.Resources;
using Evvovik.Sidexis.Presentation.Common;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// Interaktionslogik für DetailedSearchControl.xaml
    /// </summary>
    public partial class DetailedSearchControl : UserControl
    {
        /// <summary>
        /// The doctor list is pushed into the combo box in OnPropertyChanged, not by a binding.
        /// </summary>
        public static readonly DependencyProperty DoctorListItemSourceProperty = DependencyProperty.Register(
            "DoctorListItemSource", typeof(ObservableCollection<IUserModel>), typeof(DetailedSearchControl), new PropertyMetadata(default(ObservableCollection<IUserModel>)));

        public static readonly DependencyProperty AttendingDoctorModelDetailedSearchProperty = DependencyProperty.Register(
            "AttendingDoctorModelDetailedSearch", typeof(IUserModel), typeof(DetailedSearchControl), new PropertyMetadata(default(IUserModel)));

        /// <summary>
        /// Dependency Property retrieving the first name in detailed search
        /// </summary>
        public static readonly DependencyProperty FirstNameSearchTextProperty = DependencyProperty.Register(
            "FirstNameSearchText", typeof(string), typeof(DetailedSearchControl), new PropertyMetadata(default(string)));

        /// <summary>
        /// Dependency Property retrieving the last name in detailed search
        /// </summary>
        public static readonly DependencyProperty LastNameSearchTextProperty = DependencyProperty.Register(
            "LastNameSearchText", typeof(string), typeof(DetailedSearchControl), new PropertyMetadata(default(string)));

        /// <summary>
        /// Defaults to default(DateTime), which is DateTime.MinValue, when no birth date is set.
        /// </summary>
        public static readonly DependencyProperty BirthDateForSearchProperty = DependencyProperty.Register(
            "BirthDateForSearch", typeof(DateTime), typeof(DetailedSearchControl), new PropertyMetadata(default(DateTime)));

        public static readonly DependencyProperty CardIdSearchTextProperty = DependencyProperty.Register(
            "CardIdSearchText", typeof(string), typeof(DetailedSearchControl), new PropertyMetadata(default(string)));

        public DetailedSearchControl()
        {
            InitializeComponent();

            // The binding variable names are swapped against their paths, but each text box is
            // bound to the matching property: last name box to LastNameSearchText, first name box
            // to FirstNameSearchText.
            var firstname_binding = new Binding("LastNameSearchText") { Source = this, Mode = BindingMode.TwoWay };
            txtLastNameSearch.SetBinding(TextBox.TextProperty, firstname_binding);
            var lastname_binding = new Binding("FirstNameSearchText") { Source = this, Mode = BindingMode.TwoWay };
            txtFirstNameSearch.SetBinding(TextBox.TextProperty, lastname_binding);
            var birthdate_binding = new Binding("BirthDateForSearch") { Source = this, Mode = BindingMode.TwoWay };
            // The date picker is bound through DatePicker.SelectedDateProperty, so the DateTime value
            // travels through the picker's selected date.
            BirthDateForSearchDatePicker.SetBinding(DatePicker.SelectedDateProperty, birthdate_binding);
            var cardid_binding = new Binding("CardIdSearchText") { Source = this, Mode = BindingMode.TwoWay };
            txtCardIdSearch.SetBinding(TextBox.TextProperty, cardid_binding);
            // Two-way so the control property and the combo selection stay in step in both
            // directions.
            var doctorSelection_binding = new Binding("AttendingDoctorModelDetailedSearch") { Source = this, Mode = BindingMode.TwoWay };
            cmbDoctorDetailedSearch.SetBinding(Selector.SelectedValueProperty, doctorSelection_binding);
        }

        /// <summary>
        /// Observable injection of doctor list
        /// </summary>
        public ObservableCollection<IUserModel> DoctorListItemSource
        {
            get { return (ObservableCollection<IUserModel>)GetValue(DoctorListItemSourceProperty); }
            set { SetValue(DoctorListItemSourceProperty, value); }
        }

        /// <summary>
        /// Retrieve selected doctor from detailed search's doctor combo box
        /// </summary>
        public IUserModel AttendingDoctorModelDetailedSearch
        {
            get
            {
                return (IUserModel)GetValue(AttendingDoctorModelDetailedSearchProperty);
            }
            set
            {
                SetValue(AttendingDoctorModelDetailedSearchProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the first name search text.
        /// </summary>
        /// <value>
        /// The first name search text.
        /// </value>
        public string FirstNameSearchText
        {
            get { return (string)GetValue(FirstNameSearchTextProperty); }
            set { SetValue(FirstNameSearchTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the last name search text.
        /// </summary>
        /// <value>
        /// The last name search text.
        /// </value>
        public string LastNameSearchText
        {
            get { return (string)GetValue(LastNameSearchTextProperty); }
            set { SetValue(LastNameSearchTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the birth date for search.
        /// </summary>
        /// <value>
        /// The birth date for search.
        /// </value>
        public DateTime BirthDateForSearch
        {
            get { return (DateTime)GetValue(BirthDateForSearchProperty); }
            set { SetValue(BirthDateForSearchProperty, value); }
        }

        /// <summary>
        /// Gets or sets the card id search text.
        /// </summary>
        /// <value>
        /// The card id search text.
        /// </value>
        public string CardIdSearchText
        {
            get { return (string)GetValue(CardIdSearchTextProperty); }
            set { SetValue(CardIdSearchTextProperty, value); }
        }

        /// <summary>
        /// Base is called first so normal dependency property handling runs before the combo box is
        /// refilled.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DoctorListItemSourceProperty)
            {
                // A value that is not an IEnumerable of IUserModel, including null, clears the
                // combo box items.
                cmbDoctorDetailedSearch.ItemsSource = e.NewValue as IEnumerable<IUserModel>;
            }
        }

    }
}
