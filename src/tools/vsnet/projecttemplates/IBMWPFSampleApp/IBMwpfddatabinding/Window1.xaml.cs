using System.Windows;

namespace IBMwpfddatabinding
{
    public partial class Window1 : Window
    {
        private readonly SampleDataSet smplDataSet = new SampleDataSet();

        public Window1()
        {
            InitializeComponent();
            // Fill the Customers table adapter with data.
            // The rows shown are those of <REPLACEWITHOBJECTNAME>.
            new SampleDataSetTableAdapters.DEPARTMENTTableAdapter().Fill(this.smplDataSet.DEPARTMENT);
            DataContext = smplDataSet.DEPARTMENT;
        }
    }
}
