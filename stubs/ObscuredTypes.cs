// Stand-in for the CodeStage Anti-Cheat Toolkit obscured types: ObscuredInt, ObscuredString and
// ObscuredBool behave as plain int, string and bool values (no in-memory obscuring is done here).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int value;
        private ObscuredInt(int v) { value = v; }
        public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
        public static implicit operator int(ObscuredInt o) => o.value;
        public static bool operator ==(ObscuredInt a, ObscuredInt b) => a.value == b.value;
        public static bool operator !=(ObscuredInt a, ObscuredInt b) => a.value != b.value;
        public bool Equals(ObscuredInt other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredInt o ? value == o.value : obj is int i && value == i;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    [Serializable]
    public struct ObscuredString : IEquatable<ObscuredString>
    {
        private string value;
        private ObscuredString(string v) { value = v; }
        public static implicit operator ObscuredString(string v) => new ObscuredString(v);
        public static implicit operator string(ObscuredString o) => o.value;
        public static bool operator ==(ObscuredString a, ObscuredString b) => a.value == b.value;
        public static bool operator !=(ObscuredString a, ObscuredString b) => a.value != b.value;
        public static bool operator ==(ObscuredString a, string b) => a.value == b;
        public static bool operator !=(ObscuredString a, string b) => a.value != b;
        public static bool operator ==(string a, ObscuredString b) => a == b.value;
        public static bool operator !=(string a, ObscuredString b) => a != b.value;
        public bool Equals(ObscuredString other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredString o ? value == o.value : obj is string s && value == s;
        public override int GetHashCode() => value == null ? 0 : value.GetHashCode();
        public override string ToString() => value ?? string.Empty;
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool value;
        private ObscuredBool(bool v) { value = v; }
        public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
        public static implicit operator bool(ObscuredBool o) => o.value;
        public static bool operator ==(ObscuredBool a, ObscuredBool b) => a.value == b.value;
        public static bool operator !=(ObscuredBool a, ObscuredBool b) => a.value != b.value;
        public bool Equals(ObscuredBool other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredBool o ? value == o.value : obj is bool b && value == b;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }
}
