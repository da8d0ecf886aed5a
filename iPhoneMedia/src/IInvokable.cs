/*
 * Reaches an object's events, properties and methods by string name. The generic overloads take or
 * return typed values, while the plain Invoke returns object.
 */
namespace iPhoneMedia
{
    using System;

    public interface IInvokable
    {
        void AddHandler(string eventName, Delegate handler);
        T GetProperty<T>(string property);
        object Invoke(string method, params object[] parameters);
        T Invoke<T>(string method, params object[] parameters);
        void RemoveHandler(string eventName, Delegate handler);
        void SetProperty<T>(string property, T value);
    }
}
