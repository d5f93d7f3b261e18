/*
 * Tests assorted utilities: exception accumulation, combining predicate expressions, a dictionary
 * with a set of values per key, a per-key executor that reports overridden results, a priority
 * comparer, name shortening, property descriptors and typed lists for data binding, and several
 * extension methods. Each test builds its own objects and shares no state with the others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using DependDB.Util;
using DependDB.Util.Comparers;
using DependDB.Util.Expressions;
using Xunit;

namespace DependDB.Tests.Util
{
    public class UtilTests
    {
        [Fact]
        public void ExceptionAccumulator_CollectsRegisteredTypesAndRethrowsOthers()
        {
            var accumulator = new ExceptionAccumulator(typeof(ArgumentException));
            // ArgumentNullException derives from the registered ArgumentException, so it is
            // collected instead of thrown.
            accumulator.Run(() => { throw new ArgumentNullException("a"); });
            accumulator.Run(() => { });
            // An exception of a type that was not registered is thrown on to the caller and is not
            // collected.
            Assert.Throws<InvalidOperationException>(() => accumulator.Run(() => { throw new InvalidOperationException(); }));
            // RunFatal with a registered type ends the accumulation at once. Its exception carries
            // both collected exceptions, "a" and "b".
            var fatal = Assert.Throws<AccumulationFinishedException>(() => accumulator.RunFatal(() => { throw new ArgumentException("m", "b"); }));
            Assert.Equal(2, fatal.AccumulatedExceptions.Count());

            // End still reports both exceptions in the order they were collected, so RunFatal did
            // not clear them.
            var finished = Assert.Throws<AccumulationFinishedException>(() => accumulator.End());
            Assert.Equal(new[] { "a", "b" }, finished.AccumulatedExceptions.Cast<ArgumentException>().Select(e => e.ParamName));
            // With nothing collected, End returns without throwing.
            new ExceptionAccumulator(typeof(Exception)).End();
            Assert.Throws<NotSupportedException>(() => new ExceptionAccumulator(typeof(string)));
        }

        [Fact]
        public void ExpressionCombiner_CombinesTwoPredicatesOverTheFirstOnesParameter()
        {
            Expression<Func<int, bool>> greaterThanOne = x => x > 1;
            Expression<Func<int, bool>> lessThanFive = y => y < 5;

            // lessThanFive has its own parameter y; the combined expression is built over x, so
            // the compiled delegate takes a single int.
            var and = ExpressionCombiner.AndAlso(greaterThanOne, lessThanFive).Compile();
            var or = ExpressionCombiner.OrElse(greaterThanOne, lessThanFive).Compile();

            Assert.Equal(new[] { 2, 3, 4 }, Enumerable.Range(0, 7).Where(and));
            // Every value from 0 to 6 is either greater than 1 or less than 5 (0 by the second
            // test, 6 by the first), so OrElse keeps them all.
            Assert.Equal(Enumerable.Range(0, 7), Enumerable.Range(0, 7).Where(or));
        }

        [Fact]
        public void MultiDictionary_KeepsOneSetOfDistinctValuesPerKey()
        {
            // With an ignore-case comparer, "a" and "A" share one key. The second 1 is kept only
            // once, and the range adds 2 and 3.
            var dictionary = new MultiDictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            dictionary.Add("a", 1);
            dictionary.Add("A", 1);
            dictionary.Add("a", new[] { 2, 3 });
            // An empty range for "b" must leave the indexer returning an empty set for "b".
            dictionary.Add("b", new int[0]);

            Assert.Equal(new[] { 1, 2, 3 }, dictionary["a"].OrderBy(v => v));
            Assert.Empty(dictionary["b"]);
        }

        [Fact]
        public void OverridingNamedLockExecutor_HandsThePreviousResultOfAnUnreleasedKeyToOnOverride()
        {
            // Trace: "first" is stored under k and not released. "other" is a different key and
            // does not count. "second" on the still-held k hands "first" to onOverride. After
            // Release, "third" overrides nothing. So only "first" is reported.
            var executor = new OverridingNamedLockExecutor<string, string>();
            var overridden = new List<string>();

            executor.RunLocking("k", () => "first", overridden.Add);
            executor.RunLocking("other", () => "x", overridden.Add);
            executor.RunLocking("k", () => "second", overridden.Add);
            executor.Release("k");
            executor.RunLocking("k", () => "third", overridden.Add);

            Assert.Equal(new[] { "first" }, overridden);
        }

        [Fact]
        public void OverridingNamedLockExecutor_ReleaseWaitsForARunningFunc()
        {
            var executor = new OverridingNamedLockExecutor<string, string>();
            var running = new ManualResetEvent(false);
            var finish = new ManualResetEvent(false);
            // The run holds k, signals that it started, and blocks until finish is set.
            var run = new Thread(() => executor.RunLocking("k", () => { running.Set(); finish.WaitOne(); return "first"; }, r => { })) { IsBackground = true };
            run.Start();
            Assert.True(running.WaitOne(5000));

            var release = new Thread(() => executor.Release("k")) { IsBackground = true };
            release.Start();

            // Release is still blocked after 500 ms, which shows that it waits for the running
            // func.
            Assert.False(release.Join(500));
            finish.Set();
            Assert.True(run.Join(5000) && release.Join(5000));
        }

        [Fact]
        public void PriorityComparer_SortsHigherPrioritiesFirstAndUnknownItemsLast()
        {
            // "high" has priority 9 and "low" 1. "none" has no entry and must sort after every
            // known item.
            var comparer = new PriorityComparer<string, int>(new Dictionary<string, int> { { "low", 1 }, { "high", 9 } });
            var items = new List<string> { "none", "low", "high" };
            items.Sort(comparer);
            Assert.Equal(new[] { "high", "low", "none" }, items);
        }

        [Fact]
        public void StringShortener_CutsEachWordBeforeItsSecondVowelAndMarksShortenedResults()
        {
            // The expected results show the leading word Dependency cut to Dep, the last word kept
            // whole, and a trailing dot marking that something was cut.
            Assert.Equal("DepDetail.", StringShortener.Shorten("DependencyDetail"));
            // Nothing is cut from GetValue (Get has only one vowel), so it gets no mark.
            Assert.Equal("GetValue", StringShortener.Shorten("GetValue"));
            Assert.Equal("DepCount.", StringShortener.Shorten("DependencyCount", new[] { "DependencyDetail", "Other" }));
            // A result that was not cut takes the given unshortenedSuffix.
            Assert.Equal("GetValue!", StringShortener.Shorten("GetValue", new[] { "Sum" }, unshortenedSuffix: "!"));
        }

        class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        [Fact]
        public void PropertyDescriptors_ReadComputedAndFixedValuesAndIgnoreWrites()
        {
            var person = new Person { Name = "Ada" };
            var dynamicDescriptor = new DynamicPropertyDescriptor<Person, int>("NameLength", p => p.Name.Length, "Length of name");
            var staticDescriptor = new StaticValuePropertyDescriptor("Origin", "OwnProject");
            var properties = new PropertyDescriptorCollection(new PropertyDescriptor[] { dynamicDescriptor, staticDescriptor });

            // The value is computed from the item: "Ada".Length is 3.
            Assert.Equal(3, properties["NameLength"].GetValue(person));
            Assert.Equal("Length of name", dynamicDescriptor.DisplayName);
            // Without a display name, the descriptor shows its name.
            Assert.Equal("NameLength", new DynamicPropertyDescriptor<Person, int>("NameLength", p => 0).DisplayName);
            // SetValue on the fixed-value descriptor is ignored. Any object then reads
            // "OwnProject", and the property type follows from that string value.
            properties["Origin"].SetValue(person, "changed");
            Assert.Equal("OwnProject", properties["Origin"].GetValue(new object()));
            Assert.Equal(typeof(string), staticDescriptor.PropertyType);
            Assert.True(staticDescriptor.IsReadOnly && dynamicDescriptor.IsReadOnly);
        }

        [Fact]
        public void TypedObservableCollection_ExposesThePropertiesOfItsFirstItemOrOfT()
        {
            // The untyped list takes its properties from the type of its first item, here Id and
            // Title. An empty untyped list has none to give, so it returns null.
            ITypedList untyped = new TypedObservableCollection(new object[] { new { Id = 1, Title = "t" } });
            Assert.Equal(new[] { "Id", "Title" }, untyped.GetItemProperties(null).Cast<PropertyDescriptor>().Select(p => p.Name).OrderBy(n => n));
            Assert.Null(new TypedObservableCollection(new object[0]).GetItemProperties(null));
            // The generic list takes the properties of T, even when it is empty.
            var typed = new TypedObservableCollection<Person>(new object[0]);
            Assert.Equal(new[] { "Age", "Name" }, typed.GetItemProperties(null).Cast<PropertyDescriptor>().Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(string.Empty, typed.GetListName(null));
        }

        /// <summary>
        /// NoInlining keeps ThrowDeep as its own frame, so its name appears in the stack trace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ThrowDeep()
        {
            throw new InvalidOperationException("deep");
        }

        class Node
        {
            public string Name;
            public Node Child;
            public List<int> Values = new List<int>();
            public int[] Array;
        }

        [Fact]
        public void Extensions_NotCalledElsewhere_WorkAsDocumented()
        {
            // PreserveStackTrace keeps the original trace when the exception is thrown again.
            var rethrown = Assert.Throws<InvalidOperationException>(() =>
            {
                // A plain "throw ex" would start the trace again at the rethrow; the check at 669
                // shows that the deep frame was kept.
                try { ThrowDeep(); }
                catch (InvalidOperationException ex) { ex.PreserveStackTrace(); throw ex; }
            });
            Assert.Contains(nameof(ThrowDeep), rethrown.StackTrace);

            // The copy must have its own Child, Values and Array instances, holding the same
            // contents as the original.
            var original = new Node { Name = "root", Child = new Node { Name = "child" }, Values = { 1, 2 }, Array = new[] { 3 } };
            var copy = original.DeepCopy();
            Assert.NotSame(original.Child, copy.Child);
            Assert.NotSame(original.Values, copy.Values);
            Assert.NotSame(original.Array, copy.Array);
            Assert.Equal("child", copy.Child.Name);
            Assert.Equal(new[] { 1, 2 }, copy.Values);
            Assert.Equal(new[] { 3 }, copy.Array);

            // The empty piece between the two commas is dropped.
            Assert.Equal(new[] { "a", "b" }, "a,,b".Split(","));
            // Concat appends a single item to the sequence.
            Assert.Equal(new[] { 1, 2, 3 }, new[] { 1, 2 }.Concat(3));
            Assert.Equal(new[] { 1, 2 }, new[] { 1, 2 }.ToObservableCollection());
            // A null source gives null and not an empty collection, while EmptyIfNull turns null
            // into an empty sequence.
            Assert.Null(((IEnumerable<int>)null).ToObservableCollection());
            Assert.Empty(((IEnumerable<int>)null).EmptyIfNull());
            // The code base, not the shadow copy that Location names.
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'), typeof(Extensions).Assembly.GetAssemblyDirectory());
        }
    }
}
