/*
 * Class-level attribute carrying file-store settings: an encryption key, a database flag, and an
 * image-resizing delegate that only subclasses can assign.
 */
using System;

namespace Zaldenia.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FileBaseConfigurationAttribute : Attribute
    {
        public string EncryptKey { get; set; }

        public bool SetAsDatabase { get; set; }

        public Func<byte[], int, int, byte[]> ImageResizerFunction { get; protected set; }
    }
}
