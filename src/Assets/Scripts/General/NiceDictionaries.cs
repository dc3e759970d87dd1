/*
 * Wraps Dictionary so that failures name the key. The indexer turns lookup and set failures into
 * exceptions that carry the key, and Add logs a duplicate instead of throwing. These members hide
 * rather than override the base ones, so they apply only when the object is used through a
 * NiceDictionary reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.General
{
    public class NiceKeyNotFoundException<TKey> : KeyNotFoundException
    {
        public NiceKeyNotFoundException(TKey key, string message)
            : base(message, null)
        {
            Key = key;
        }

        /// <summary>
        /// Only the constructors that take an inner exception log the key. The indexer uses these,
        /// so every failure it translates is logged as it is thrown.
        /// </summary>
        public NiceKeyNotFoundException(TKey key, string message, Exception innerException)
            : base(message, innerException)
        {
            Debug.LogError("Key/ID Not Found: '" + Utils.checkKey(key.ToString()) + "'");
            
            Key = key;
        }

        public TKey Key { get; private set; }

        public override string ToString()
        {
            return Key + " - " + base.ToString();
        }
    }

    public class NiceArgumentException<TKey> : ArgumentException
    {
        public NiceArgumentException(TKey key, string message)
            : base(message)
        {
            Key = key;
        }

        public NiceArgumentException(TKey key, string message, Exception innerException)
            : base(message, innerException)
        {
            Debug.LogError("Argument Exception (Key/ID problem): '" + Utils.checkKey(key.ToString()) + "'");
            Key = key;
        }

        public TKey Key { get; private set; }

        public override string ToString()
        {
            return Key + " - " + base.ToString();
        }
    }

    public class NiceDictionary<TKey, TVal> : Dictionary<TKey, TVal>
    {
        public new TVal this[TKey key]
        {
            get
            {
                try
                {
                    // A missing key becomes a NiceKeyNotFoundException whose Key holds the key and
                    // whose ToString starts with it.
                    return base[key];
                }
                catch (KeyNotFoundException e)
                {
                    throw new NiceKeyNotFoundException<TKey>(key, e.Message, e.InnerException);
                }
            }
            set
            {
                try
                {
                    base[key] = value;
                }
                catch (KeyNotFoundException e)
                {
                    throw new NiceKeyNotFoundException<TKey>(key, e.Message, e.InnerException);

                }
                catch (ArgumentException e)
                {
                    // An ArgumentException from the base setter is rethrown with the key attached
                    // and logged.
                    throw new NiceArgumentException<TKey>(key, e.Message, e.InnerException);

                }
            }
        }

        public new void Add(TKey key, TVal value)
        {
            // A duplicate key keeps the first value and logs the key with the current stack trace;
            // the caller gets no exception.
            if (!ContainsKey(key))
                base.Add(key, value);
            else
                Debug.LogError("Key/ID already exists error: '" + Utils.checkKey(key.ToString()) + "' \n" + UnityEngine.StackTraceUtility.ExtractStackTrace());
        }
    }
}
