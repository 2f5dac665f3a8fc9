/*
 * Checks that each concrete request and response class in the assembly of OpRequestData that has a
 * parameterless constructor survives DataContractSerializer serialization when declared as its
 * base type, and comes back as the same runtime type.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Melvitia.CommService.Common;
using Xunit;

namespace MelvitiaTests.Common
{
    public class SerializationTests
    {
        /// <summary>
        /// Serializes value with a serializer built only for the declared type, rewinds the stream
        /// and reads it back. The runtime type of the returned object shows whether the derived
        /// type was known to the serializer.
        /// </summary>
        public static object RoundTrip(Type declared, object value)
        {
            var serializer = new DataContractSerializer(declared);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// Every request and response class of every device type crosses WCF as its base type.
        /// </summary>
        [Theory]
        [InlineData(typeof(OpRequestData))]
        [InlineData(typeof(OpResponseData))]
        public void EveryDataClass_SurvivesRoundTripAsBaseType(Type baseType)
        {
            var failures = typeof(OpRequestData).Assembly.GetTypes()
                .Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Where(t =>
                {
                    // A type counts as failed if it comes back as another type, or if creating,
                    // writing or reading it throws.
                    try { return RoundTrip(baseType, Activator.CreateInstance(t)).GetType() != t; }
                    catch (Exception) { return true; }
                })
                .Select(t => t.Name).ToList();

            Assert.Empty(failures);
        }
    }
}
