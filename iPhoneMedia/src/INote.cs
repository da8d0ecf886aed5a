/*
 * A note model whose content, label, title and times are all settable, with a read-only int ID.
 * Save and Delete each return a bool.
 */
namespace iPhoneMedia
{
    using System;
    using System.ComponentModel;

    public interface INote : IModelBase, IInvokable, INotifyPropertyChanged, IDisposable
    {
        bool Delete();
        bool Save();

        string Content { get; set; }

        DateTime CreateTime { get; set; }

        int ID { get; }

        string Label { get; set; }

        DateTime ModifyTime { get; set; }

        string Title { get; set; }
    }
}
