/*
 * Serves colors and typed resources by string key. ChangeSkin switches skins by numeric id, and
 * SkinChanged is offered as an event.
 */
namespace iPhoneMedia
{
    using System;
    using System.Drawing;

    public interface ILibResourceManager
    {
        event EventHandler SkinChanged;

        void ChangeSkin(int id);
        Color GetColor(string key);
        T GetResource<T>(string key);
    }
}
