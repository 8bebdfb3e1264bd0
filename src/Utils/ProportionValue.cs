using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    /// <summary>
    /// A value with the chance (proportion) of being picked from a set of values.
    /// </summary>
    public class ProportionValue<T>
    {
        public double Proportion { get; set; }
        public T Value { get; set; }
    }

    public static class ProportionValue
    {
        public static ProportionValue<T> Create<T>(double proportion, T value)
        {
            return new ProportionValue<T> { Proportion = proportion, Value = value };
        }

        /// <summary>
        /// Picks a value with a chance of its proportion over the sum of all proportions, so
        /// proportions 0.25 and 0.75 pick the second value three times as often. A value with
        /// proportion 0 is never picked, unless all are 0: then the first value is returned.
        /// </summary>
        public static T ChooseByRandom<T>(this IEnumerable<ProportionValue<T>> collection)
        {
            List<ProportionValue<T>> items = collection.ToList();
            double total = items.Where(item => item.Proportion > 0d).Sum(item => item.Proportion);
            if (total <= 0d)
            {
                return items.First().Value;
            }

            double roll = UnityEngine.Random.value * total;
            double cumulative = 0d;
            ProportionValue<T> lastPickable = null;
            foreach (ProportionValue<T> item in items)
            {
                if (item.Proportion <= 0d)
                {
                    continue;
                }

                cumulative += item.Proportion;
                lastPickable = item;
                if (roll < cumulative)
                {
                    return item.Value;
                }
            }

            // Random.value can be exactly 1, which lands past the last step.
            return lastPickable.Value;
        }
    }
}
