/*
 * A growable byte queue that allows adding and removing at both ends, plus a linear search for a
 * byte sequence. Every Push, Pop, Shift and Unshift allocates a new array and copies the whole
 * content, so each operation costs time proportional to the length. Peek is the only read that
 * leaves the content unchanged.
 */
using System;
using UnityEngine;

namespace Framework
{
    public class BufferBuilder
    {
        byte[] buffer = new byte[0];

        /// <summary>
        /// Returns the internal array itself, so writes into the result change the builder's
        /// content.
        /// </summary>
        public static implicit operator byte[] (BufferBuilder buffer)
        {
            return buffer.buffer;
        }

        /// <summary>
        /// Copies the given array into a new builder through Push.
        /// </summary>
        public static implicit operator BufferBuilder(byte[] buffer)
        {
            BufferBuilder builder = new BufferBuilder();
            builder.Push(buffer);
            return builder;
        }

        public byte[] Byte
        {
            get { return buffer; }
            // A null value becomes an empty buffer. Any other array is adopted as the buffer
            // directly.
            set
            {
                if (value == null)
                {
                    buffer = new byte[0];
                }
                else
                {
                    buffer = value;
                }
            }
        }

        /// <summary>
        /// Naive search returning the first start index of data, or -1 if data is empty or not
        /// found. Example: in {1,2,1,3}, searching for {1,3} fails at i=0, then matches at i=2, so
        /// it returns 2.
        /// </summary>
        public int IndexOf(params byte[] data)
        {
            int ret = -1;

            if (data.Length > 0)
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (buffer[i] == data[0])
                    {
                        var has = true;

                        for (int j = 0; j < data.Length; j++)
                        {
                            if (i + j >= buffer.Length || buffer[i + j] != data[j])
                            {
                                has = false;
                                break;
                            }
                        }

                        if (has)
                        {
                            ret = i;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        public void Push(byte[] data)
        {
            var tmp = new byte[buffer.Length + data.Length];

            Buffer.BlockCopy(buffer, 0, tmp, 0, buffer.Length);
            Buffer.BlockCopy(data, 0, tmp, buffer.Length, data.Length);

            buffer = tmp;
        }

        /// <summary>
        /// Removes bytes from the end. A count below 1 is treated as 1, and a count larger than
        /// Length throws without changing the buffer. Example: {1,2,3,4} with Pop(2) returns {3,4}
        /// and leaves {1,2}.
        /// </summary>
        public byte[] Pop(int count = 1)
        {
            count = Mathf.Max(1, count);

            if (count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            var ret = new byte[count];
            Buffer.BlockCopy(buffer, buffer.Length - ret.Length, ret, 0, ret.Length);

            var tmp = new byte[buffer.Length - ret.Length];
            Buffer.BlockCopy(buffer, 0, tmp, 0, tmp.Length);

            buffer = tmp;
            return ret;
        }

        public void Unshift(byte[] data)
        {
            var tmp = new byte[buffer.Length + data.Length];

            Buffer.BlockCopy(data, 0, tmp, 0, data.Length);
            Buffer.BlockCopy(buffer, 0, tmp, data.Length, buffer.Length);

            buffer = tmp;
        }

        /// <summary>
        /// Removes bytes from the front. Peek does the bounds check and throws before anything is
        /// removed.
        /// </summary>
        public byte[] Shift(int count = 1)
        {
            count = Math.Max(1, count);
            var ret = Peek(count);

            var tmp = new byte[buffer.Length - count];
            Buffer.BlockCopy(buffer, count, tmp, 0, tmp.Length);
            buffer = tmp;

            return ret;
        }

        /// <summary>
        /// Copies the first count bytes (at least 1) and leaves the buffer unchanged.
        /// </summary>
        public byte[] Peek(int count = 1)
        {
            count = Math.Max(1, count);

            if (count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            var ret = new byte[count];
            Buffer.BlockCopy(buffer, 0, ret, 0, ret.Length);
            return ret;
        }

        public void Clear()
        {
            buffer = new byte[0];
        }

        public int Length
        {
            get
            {
                return buffer.Length;
            }
        }
    }
}
