// Stand-in for the phone runtime (System.Windows.Media); no part of the app.
namespace System.Windows.Media {
    /// <summary>
    /// An ARGB colour; two colours are equal when all four channels are.
    /// </summary>
    public struct Color {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public static bool operator ==(Color left, Color right) {
            return left.A == right.A && left.R == right.R && left.G == right.G && left.B == right.B;
        }

        public static bool operator !=(Color left, Color right) {
            return !(left == right);
        }

        public override bool Equals(object obj) {
            return obj is Color && (Color)obj == this;
        }

        public override int GetHashCode() {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public override string ToString() {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }
}
