/*
 * Names two text box kinds: IP address and regular expression.
 */
using System.Windows.Forms;


namespace NorroRix.UserControls
{
   public enum TextBoxType
   {
      IPAddress,
      RegularExpression
   }
}
