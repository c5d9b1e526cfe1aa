/*
 * Struct that runs creator on the first Value read and caches the result; a null result makes
 * creator run again on the next read.
 */
using System;

public struct SimpleLazy<T> where T : class
{
    private Func<T> creator;
    private T _value;

    public SimpleLazy(Func<T> creator)
    {
        this.creator = creator;
        this._value = null;
    }

    public T Value
    {
        get
        {
            if (this._value == null)
            {
                this._value = this.creator();
            }
            return this._value;
        }
    }
}
