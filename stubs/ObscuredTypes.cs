// Stand-in for the CodeStage Anti-Cheat Toolkit obscured types: ObscuredInt, ObscuredString and
// ObscuredBool behave as plain int, string and bool values (no in-memory obscuring is done here).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        private int value;
        private ObscuredInt(int v) { value = v; }
        public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
        public static implicit operator int(ObscuredInt o) => o.value;
        public override string ToString() => value.ToString();
    }

    [Serializable]
    public struct ObscuredString
    {
        private string value;
        private ObscuredString(string v) { value = v; }
        public static implicit operator ObscuredString(string v) => new ObscuredString(v);
        public static implicit operator string(ObscuredString o) => o.value;
        public override string ToString() => value ?? string.Empty;
    }

    [Serializable]
    public struct ObscuredBool
    {
        private bool value;
        private ObscuredBool(bool v) { value = v; }
        public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
        public static implicit operator bool(ObscuredBool o) => o.value;
        public override string ToString() => value.ToString();
    }
}
