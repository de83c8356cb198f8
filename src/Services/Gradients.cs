using EcoTormeVelScoreboard.Frontend.Models;

namespace EcoTormeVelScoreboard.Frontend.Services;

/// <summary>
/// A food-keyed vector whose missing entries read as 0. A default instance has null values and
/// behaves as empty everywhere.
/// </summary>
internal struct Gradients : IEnumerable<KeyValuePair<FoodItem, float>>
{
    private IDictionary<FoodItem, float> values;

    public Gradients(FoodCombo foodCombo)
    {
        values = foodCombo.Quantities
            .Select(pair => new KeyValuePair<FoodItem, float>(pair.Key, pair.Value))
            .ToDictionary(p => p.Key, p => p.Value);
    }

    public float this[FoodItem foodItem]
    {
        get
        {
            // A default struct has no dictionary yet, so every item reads as 0.
            if (values == null)
            {
                return 0f;
            }

            return !values.TryGetValue(foodItem, out var entry)
                ? 0f
                : entry;
        }
        set
        {
            // The dictionary is created on first write. This lets the operators start from new
            // Gradients() and use += on keys that are not there yet.
            if (values == null)
            {
                values = new Dictionary<FoodItem, float>();
            }

            values[foodItem] = value;
        }
    }

    /// <summary>
    /// Gets a gradient with the same direction but length 1.
    /// </summary>
    public Gradients Normalised
    {
        get
        {
            // An empty gradient is returned unchanged.
            if (values == null)
            {
                return this;
            }

            // This is the Euclidean length. For {a:3, b:4} it is 5, so the result is {a:0.6,
            // b:0.8}. An all-zero vector divides by 0 and yields NaN.
            var length = MathF.Sqrt(values.Sum(p => p.Value * p.Value));

            return this / length;
        }
    }

    public static Gradients operator +(Gradients left, Gradients right)
    {
        var values = new Gradients();

        if (left.values != null)
        {
            foreach (var leftPair in left.values)
            {
                // Keys present on only one side keep their value. In a difference, keys only on
                // the right become negative.
                values[leftPair.Key] += leftPair.Value;
            }
        }

        if (right.values != null)
        {
            foreach (var rightPair in right.values)
            {
                values[rightPair.Key] += rightPair.Value;
            }
        }

        return values;
    }

    public static Gradients operator -(Gradients left, Gradients right)
    {
        var values = new Gradients();

        if (left.values != null)
        {
            foreach (var leftPair in left.values)
            {
                values[leftPair.Key] += leftPair.Value;
            }
        }

        if (right.values != null)
        {
            foreach (var rightPair in right.values)
            {
                values[rightPair.Key] -= rightPair.Value;
            }
        }

        return values;
    }

    /// <summary>
    /// Gets the result of multiplying the gradients together per food item.
    /// </summary>
    public static Gradients operator *(Gradients left, Gradients right)
    {
        var values = new Gradients();

        // The result keeps only the left keys. Keys only on the right are dropped, since their
        // product would be 0. If either side is empty, the result is empty.
        if (left.values != null && right.values != null)
        {
            foreach (var leftPair in left.values)
            {
                values[leftPair.Key] = leftPair.Value * right[leftPair.Key];
            }
        }

        return values;
    }

    /// <summary>
    /// Gets the result of multiplying all components of the gradient by the constant value.
    /// </summary>
    public static Gradients operator *(Gradients left, float right)
    {
        var values = new Gradients();

        if (left.values != null)
        {
            foreach (var leftPair in left.values)
            {
                values[leftPair.Key] = leftPair.Value * right;
            }
        }

        return values;
    }

    /// <summary>
    /// Gets the result of multiplying all components of the gradient by the constant value.
    /// </summary>
    public static Gradients operator *(float left, Gradients right)
    {
        var values = new Gradients();

        if (right.values != null)
        {
            foreach (var rightPair in right.values)
            {
                values[rightPair.Key] = rightPair.Value * left;
            }
        }

        return values;
    }

    /// <summary>
    /// Gets the result of dividing all components of the gradient by the constant value.
    /// </summary>
    public static Gradients operator /(Gradients left, float right)
    {
        var values = new Gradients();

        if (left.values != null)
        {
            foreach (var leftPair in left.values)
            {
                values[leftPair.Key] = leftPair.Value / right;
            }
        }

        return values;
    }

    /// <summary>
    /// Gets the result of raising all components of the gradient to the power of the constant value.
    /// </summary>
    public static Gradients operator ^(Gradients left, float right)
    {
        var values = new Gradients();

        if (left.values != null)
        {
            foreach (var leftPair in left.values)
            {
                // MathF.Pow of a negative value with a fractional exponent gives NaN.
                values[leftPair.Key] = MathF.Pow(leftPair.Value, right);
            }
        }

        return values;
    }

    public override string ToString()
    {
        if (values == null)
        {
            return "{}";
        }

        return "{" + string.Join(",", values.Select(pair => $"{pair.Key.InternalName}:{pair.Value}")) + "}";
    }

    /// <summary>
    /// Both enumerators use values directly, and enumerate nothing while it is null.
    /// </summary>
    public IEnumerator<KeyValuePair<FoodItem, float>> GetEnumerator()
    {
        return (values ?? Enumerable.Empty<KeyValuePair<FoodItem, float>>()).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
