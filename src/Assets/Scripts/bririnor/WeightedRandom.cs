/*
 * Weighted random picker: entries hold a value and a positive weight, and GetRandom picks one with
 * probability proportional to its weight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace bririnor {
    public class WeightedRandom<T> {
        public struct Choice<T1> {
            public T1 value;
            public float weight;
        }

        private System.Random random = new System.Random();
        private List<Choice<T>> list;
        public bool autoCombine;

        public WeightedRandom() {
            list = new List<Choice<T>>();
        }

        public void Add(T obj, float weight) {
            // Rejects zero, negative and NaN weights, since NaN > 0 is false.
            if (!(weight > 0)) {
                return;
            }
            list.Add(new Choice<T> {
                value = obj,
                weight = weight,
            });
        }

        /// <summary>
        /// Updates the first entry equal to obj, or adds a new one; adding still applies the
        /// positive-weight check.
        /// </summary>
        public void Set(T obj, float weight) {
            for (int i = 0; i < list.Count; i ++) {
                var data = list[i];
                if (data.value.Equals(obj)) {
                    data.weight = weight;
                    list[i] = data;
                    return;
                }
            }
            Add(obj, weight);
        }

        public void AddRange(IEnumerable<T> list, Func<T, float> weightGetter) {
            foreach (var obj in list)
                Add(obj, weightGetter(obj));
        }

        public void Remove(T obj) {
            int i = list.FindIndex( data => data.value.Equals(obj) );
            if (i >= 0)
                list.RemoveAt(i);
        }

        public void Clear() {
            list.Clear();
        }

        /// <summary>
        /// With weights 1 and 3 the total is 4; r = 2.5 goes to 1.5 after the first entry and to
        /// −1.5 after the second, so the second is chosen. An empty list returns default(T).
        /// </summary>
        public T GetRandom() {
            double total = 0;
            foreach (var item in list)
                total += item.weight;
            double r = random.NextDouble() * total;
            foreach (var item in list) {
                r -= item.weight;
                if (r < 0)
                    return item.value;
            }
            return default(T);
        }
    }
}
