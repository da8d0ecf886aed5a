/*
 * Holds one package-name string, null until set; the constructor does no work.
 */
namespace iPhoneMedia
    {
    public class AppPakInfo
        {
      public AppPakInfo()
      {
      }

      private string comPkgName;

      public string ComPkgName
      {
        get { return this.comPkgName; }
        set { this.comPkgName = value; }
      }

        }
    }
