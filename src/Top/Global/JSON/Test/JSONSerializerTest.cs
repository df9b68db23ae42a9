/*
 * Integration test that loads a dedicated scene, takes the IJSONSerializer from the injection
 * context and round-trips values through it. It covers an int, a float, a string, an int array, a
 * string list and a small class with public fields. It then asserts that each deserialized value
 * equals its source.
 */
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Global.JSON;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Global.JSON.Test
{
    public class JSONSerializerTest : BaseLoadSceneForTest
    {
        /// <summary>
        /// The scene loaded by the base class, which must contain the serializer.
        /// </summary>
        protected override string SceneName
        {
            get { return "JSONSerializerTestScene"; }
        }

        /// <summary>
        /// Nested test type whose two public fields, Index and Name, are compared field by field
        /// after the round trip.
        /// </summary>
        private class SerializerTestPrimitive
        {
            public int Index;

            public string Name;

            /// <summary>
            /// A parameterless constructor kept next to the two-argument one.
            /// </summary>
            public SerializerTestPrimitive()
            {
            }

            public SerializerTestPrimitive(int index, string name)
            {
                Index = index;
                Name = name;
            }
        }

        [UnityTest]
        public IEnumerator Serialization_works_properly()
        {
            // The scene must finish loading before the context can resolve the serializer.
            yield return LoadScene();
            // context comes from the base test class and holds the beans of the loaded scene.
            IJSONSerializer serializer = context.GetBean<IJSONSerializer>();

            int test_A = 256;
            float test_B = 3.14159f;
            string test_C = "Nothing personal, just serialization...";

            int[] test_D = new[] {10, 25, 95, 132472};
            string[] test_E = new[] {"one", "Two", "ABRA", "kadabra"};
            // The capacity of 10 doesn't matter: the list holds the four strings of test_E, and
            // equality compares contents.
            var test_F = new List<string>(10);
            test_F.AddRange(test_E);

            var test_Z = new SerializerTestPrimitive(10, "Pepper");

            string test_A_Serialized = serializer.Serialize(test_A);
            string test_B_Serialized = serializer.Serialize(test_B);
            string test_C_Serialized = serializer.Serialize(test_C);

            string test_D_Serialized = serializer.Serialize(test_D);
            string test_F_Serialized = serializer.Serialize(test_F);

            string test_Z_Serialized = serializer.Serialize(test_Z);
            

            int test_A_Deserialized = serializer.Deserialize<int>(test_A_Serialized);
            // The untyped path returns object, and the cast to int checks that the number comes
            // back boxed as an int.
            int test_A_Deserialized_untyped = (int) serializer.Deserialize(test_A_Serialized);

            float test_B_Deserialized = serializer.Deserialize<float>(test_B_Serialized);

            string test_C_Deserialized = serializer.Deserialize<string>(test_C_Serialized);

            int[] test_D_Deserialized = serializer.Deserialize<int[]>(test_D_Serialized);

            var test_F_Deserialized = serializer.Deserialize<List<string>>(test_F_Serialized);

            var test_Z_Deserialized = serializer.Deserialize<SerializerTestPrimitive>(test_Z_Serialized);

            Assert.That(test_A_Deserialized, Is.EqualTo(test_A));
            Assert.That(test_A_Deserialized_untyped, Is.EqualTo(test_A));
            Assert.That(test_B_Deserialized, Is.EqualTo(test_B));
            Assert.That(test_C_Deserialized, Is.EqualTo(test_C));
            // NUnit's Is.EqualTo compares arrays element by element, so the whole sequence 10, 25,
            // 95, 132472 must match.
            Assert.That(test_D_Deserialized, Is.EqualTo(test_D));
            Assert.That(test_D_Deserialized[1], Is.EqualTo(25));
            Assert.That(test_F_Deserialized, Is.EqualTo(test_F));
            Assert.That(test_F_Deserialized[2], Is.EqualTo("ABRA"));
            Assert.That(test_Z_Deserialized.Index, Is.EqualTo(test_Z.Index));
            Assert.That(test_Z_Deserialized.Name, Is.EqualTo(test_Z.Name));
            // Yields one more frame after the assertions before the coroutine ends.
            yield return null;
        }
    }
}
