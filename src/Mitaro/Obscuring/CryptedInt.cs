using System;

namespace Mitaro.Obscuring
{
    /// <summary>
    /// An int held XOR-ed with a per-instance random key, so the number is not plain in memory.
    /// The default value is 0.
    /// </summary>
    public struct CryptedInt
    {
        private static readonly Random _random = new Random();

        private int _key;
        private int _hidden;

        public int Value
        {
            get { return _hidden ^ _key; }
            set
            {
                _key = _random.Next();
                _hidden = value ^ _key;
            }
        }

        public static implicit operator CryptedInt(int value)
        {
            return new CryptedInt { Value = value };
        }

        public static implicit operator int(CryptedInt value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
