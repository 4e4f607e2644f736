// Stand-in for UnityEngine.UIElements style values: Length, Style* wrappers, IStyle and IResolvedStyle.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public partial struct Rect : IEquatable<Rect>
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public Vector2 position => new Vector2(x, y);
        public bool Equals(Rect o) => x.Equals(o.x) && y.Equals(o.y) && width.Equals(o.width) && height.Equals(o.height);
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);
        public static bool operator ==(Rect a, Rect b) => a.Equals(b);
        public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }
}

namespace UnityEngine.UIElements
{
    public enum StyleKeyword { Undefined, Null, Auto, None, Initial }
    public enum LengthUnit { Pixel, Percent }
    public enum DisplayStyle { Flex, None }
    public enum Visibility { Visible, Hidden }
    public enum Position { Relative, Absolute }
    public enum PickingMode { Position, Ignore }
    [Flags] public enum UsageHints { None = 0, DynamicTransform = 1, GroupTransform = 2, MaskContainer = 4, DynamicColor = 8, DynamicPostProcessing = 16, LargePixelCoverage = 32 }
    public enum EasingMode
    {
        Ease, EaseIn, EaseOut, EaseInOut, Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInCubic, EaseOutCubic, EaseInOutCubic,
        EaseInCirc, EaseOutCirc, EaseInOutCirc, EaseInElastic, EaseOutElastic, EaseInOutElastic, EaseInBack, EaseOutBack, EaseInOutBack,
        EaseInBounce, EaseOutBounce, EaseInOutBounce
    }

    public struct Length : IEquatable<Length>
    {
        public float value;
        public LengthUnit unit;
        public Length(float value, LengthUnit unit = LengthUnit.Pixel) { this.value = value; this.unit = unit; }
        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
        public static implicit operator Length(float value) => new Length(value);
        public float Resolve(float parentSize) => unit == LengthUnit.Percent ? parentSize * value / 100f : value;
        public bool Equals(Length o) => value.Equals(o.value) && unit == o.unit;
        public override bool Equals(object o) => o is Length l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(value, unit);
        public static bool operator ==(Length a, Length b) => a.Equals(b);
        public static bool operator !=(Length a, Length b) => !a.Equals(b);
        public override string ToString() => value.ToString(CultureInfo.InvariantCulture) + (unit == LengthUnit.Percent ? "%" : "px");
    }

    public struct Scale : IEquatable<Scale>
    {
        Vector3 m_Scale;
        public Scale(Vector2 scale) { m_Scale = new Vector3(scale.x, scale.y, 1); }
        public Scale(Vector3 scale) { m_Scale = scale; }
        public Vector3 value { get => m_Scale; set => m_Scale = value; }
        public static Scale None() => new Scale(new Vector3(1, 1, 1));
        public bool Equals(Scale o) => m_Scale.x == o.m_Scale.x && m_Scale.y == o.m_Scale.y && m_Scale.z == o.m_Scale.z;
        public override bool Equals(object o) => o is Scale s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(m_Scale.x, m_Scale.y, m_Scale.z);
    }

    public struct TransformOrigin : IEquatable<TransformOrigin>
    {
        public Length x, y;
        public float z;
        public TransformOrigin(Length x, Length y, float z) { this.x = x; this.y = y; this.z = z; }
        public TransformOrigin(Length x, Length y) : this(x, y, 0) { }
        public bool Equals(TransformOrigin o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is TransformOrigin t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    public struct StyleFloat
    {
        public float value;
        public StyleKeyword keyword;
        public StyleFloat(float v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleFloat(StyleKeyword k) { value = 0; keyword = k; }
        /// <summary>
        /// Unlike Unity, there is no implicit conversion from StyleKeyword here, so a keyword has
        /// to go through the StyleKeyword constructor.
        /// </summary>
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString(CultureInfo.InvariantCulture) : keyword.ToString();
    }

    public struct StyleLength
    {
        public Length value;
        public StyleKeyword keyword;
        public StyleLength(Length v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleLength(float v) : this(new Length(v)) { }
        public StyleLength(StyleKeyword k) { value = default; keyword = k; }
        /// <summary>
        /// Unity also converts implicitly from Length and from StyleKeyword; this stub only
        /// converts from float, so other values need a constructor.
        /// </summary>
        public static implicit operator StyleLength(float v) => new StyleLength(v);
    }

    public struct StyleEnum<T> where T : struct, IConvertible
    {
        public T value;
        public StyleKeyword keyword;
        public StyleEnum(T v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleEnum(StyleKeyword k) { value = default; keyword = k; }
        /// <summary>
        /// Unity also offers an implicit conversion from StyleKeyword, which this stub lacks.
        /// </summary>
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
    }

    public struct StyleColor
    {
        public Color value;
        public StyleKeyword keyword;
        public StyleColor(Color v) { value = v; keyword = StyleKeyword.Undefined; }
        /// <summary>
        /// StyleColor has no implicit conversions at all in this stub, while Unity converts
        /// implicitly from both Color and StyleKeyword.
        /// </summary>
        public StyleColor(StyleKeyword k) { value = default; keyword = k; }
    }

    public struct StyleScale
    {
        public Scale value;
        public StyleKeyword keyword;
        public StyleScale(Scale v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleScale(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleScale(Scale v) => new StyleScale(v);
    }

    public struct StyleTransformOrigin
    {
        public TransformOrigin value;
        public StyleKeyword keyword;
        public StyleTransformOrigin(TransformOrigin v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleTransformOrigin(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleTransformOrigin(TransformOrigin v) => new StyleTransformOrigin(v);
    }

    public interface IStyle
    {
        StyleFloat opacity { get; set; }
        StyleEnum<DisplayStyle> display { get; set; }
        StyleEnum<Visibility> visibility { get; set; }
        StyleEnum<Position> position { get; set; }
        StyleLength left { get; set; }
        StyleLength right { get; set; }
        StyleLength top { get; set; }
        StyleLength bottom { get; set; }
        StyleLength width { get; set; }
        StyleLength height { get; set; }
        StyleColor backgroundColor { get; set; }
        StyleColor color { get; set; }
        StyleScale scale { get; set; }
        StyleTransformOrigin transformOrigin { get; set; }
    }

    public interface IResolvedStyle
    {
        float opacity { get; }
        DisplayStyle display { get; }
        Visibility visibility { get; }
        Position position { get; }
        float left { get; }
        float top { get; }
        float width { get; }
        float height { get; }
        Color color { get; }
        Scale scale { get; }
    }

    // Inline style: values by USS property name; a keyword (Null, Initial...) removes the inline value.
    sealed class InlineStyle : IStyle
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void Set(string prop, StyleKeyword keyword, object value)
        {
            // Any keyword other than Undefined, Auto and None included, just deletes the inline
            // value, so the getter then reports Null; Unity keeps Auto and None as distinct inline
            // keywords.
            if (keyword == StyleKeyword.Undefined) values[prop] = value;
            else values.Remove(prop);
        }
        StyleKeyword K(string p) => values.ContainsKey(p) ? StyleKeyword.Undefined : StyleKeyword.Null;
        T V<T>(string p) => values.TryGetValue(p, out var v) && v is T t ? t : default;

        public StyleFloat opacity { get => new StyleFloat(V<float>("opacity")) { keyword = K("opacity") }; set => Set("opacity", value.keyword, value.value); }
        public StyleEnum<DisplayStyle> display { get => new StyleEnum<DisplayStyle>(V<DisplayStyle>("display")) { keyword = K("display") }; set => Set("display", value.keyword, value.value); }
        public StyleEnum<Visibility> visibility { get => new StyleEnum<Visibility>(V<Visibility>("visibility")) { keyword = K("visibility") }; set => Set("visibility", value.keyword, value.value); }
        public StyleEnum<Position> position { get => new StyleEnum<Position>(V<Position>("position")) { keyword = K("position") }; set => Set("position", value.keyword, value.value); }
        StyleLength GetL(string p) => new StyleLength(V<Length>(p)) { keyword = K(p) };
        public StyleLength left { get => GetL("left"); set => Set("left", value.keyword, value.value); }
        public StyleLength right { get => GetL("right"); set => Set("right", value.keyword, value.value); }
        public StyleLength top { get => GetL("top"); set => Set("top", value.keyword, value.value); }
        public StyleLength bottom { get => GetL("bottom"); set => Set("bottom", value.keyword, value.value); }
        public StyleLength width { get => GetL("width"); set => Set("width", value.keyword, value.value); }
        public StyleLength height { get => GetL("height"); set => Set("height", value.keyword, value.value); }
        public StyleColor backgroundColor { get => new StyleColor(V<Color>("background-color")) { keyword = K("background-color") }; set => Set("background-color", value.keyword, value.value); }
        public StyleColor color { get => new StyleColor(V<Color>("color")) { keyword = K("color") }; set => Set("color", value.keyword, value.value); }
        public StyleScale scale { get => new StyleScale(V<Scale>("scale")) { keyword = K("scale") }; set => Set("scale", value.keyword, value.value); }
        public StyleTransformOrigin transformOrigin { get => new StyleTransformOrigin(V<TransformOrigin>("transform-origin")) { keyword = K("transform-origin") }; set => Set("transform-origin", value.keyword, value.value); }
    }

    sealed class ResolvedStyle : IResolvedStyle
    {
        readonly VisualElement m_Owner;
        internal ResolvedStyle(VisualElement owner) { m_Owner = owner; }
        public float opacity => m_Owner.ResolvedOpacity();
        public DisplayStyle display => m_Owner.Computed("display", DisplayStyle.Flex);
        public Visibility visibility => m_Owner.ResolvedVisibility();
        public Position position => m_Owner.Computed("position", Position.Relative);
        public float left => m_Owner.layout.x;
        public float top => m_Owner.layout.y;
        public float width => m_Owner.layout.width;
        public float height => m_Owner.layout.height;
        public Color color => m_Owner.ResolvedColor();
        public Scale scale => m_Owner.Computed("scale", Scale.None());
    }
}
