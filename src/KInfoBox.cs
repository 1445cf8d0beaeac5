using System.Collections.Generic;
using System.Windows.Forms;

namespace JALTAVIK
{
    /// <summary>
    /// Simple control to display info to the user
    /// </summary>
    class KInfoBox : TextBox, KControl
    {
        /// <summary>
        /// Start date to report
        /// </summary>
        private Date date;

        /// <summary>
        /// No user constructor
        /// </summary>
        private KInfoBox()
        {

        }

        /// <summary>
        /// Constructor for info box
        /// </summary>
        /// <param name="folder"></param>
        public KInfoBox(string folder)
        {
            // The folder argument is not used.
            Multiline = true;
            ScrollBars = System.Windows.Forms.ScrollBars.Both;
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        /// <param name="date"></param>
        public void SetDate(Date date)
        {
            
        }

        /// <summary>
        /// Start date: returns null
        /// </summary>
        public Date StartDate
        {
            get
            {
                // A null start date is skipped when Scenario searches for the earliest date,
                // except when it comes from the first element.
                return null;
            }
        }

        /// <summary>
        /// Returns list of dates... empty list here
        /// </summary>
        public List<Date> Dates
        {
            get
            {
                return new List<Date>();
            }
        }

        /// <summary>
        /// Set current date... ignored here
        /// </summary>
        public Date Date
        {
            set
            {
                // ignore this
                date = value;
            }
        }
    }
}
