/*
 * Abstract base for disposable owners that expose one reference-type instance.
 */
using System;
namespace iPhoneMedia
{
    public abstract class Allocator<T>:IDisposable where T :class
    { 
        public abstract T Instance{get;}
        public abstract void Dispose();
    }
}
