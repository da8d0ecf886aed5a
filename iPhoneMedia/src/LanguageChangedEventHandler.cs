/*
 * Event delegate in the usual sender-plus-arguments shape, carrying LanguageChangedArgs.
 */
namespace iPhoneMedia
{
    public delegate void LanguageChangedEventHandler(object sender, LanguageChangedArgs e);
}
