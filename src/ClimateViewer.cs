/*
 * Declares an interface for controls that take a Date, and three delegate signatures.
 */
using System.Windows.Forms;
using System.Security.Cryptography;

namespace JALTAVIK
{
    interface KControl
    {
        void SetDate(Date date);
    }

    public delegate void addFileDel(string name, int index);

    public delegate void addInfoDel(string item);

    public delegate int findIndexDel(string item);
}
