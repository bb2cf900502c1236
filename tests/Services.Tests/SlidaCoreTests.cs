using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.Serializer;
using Evvovik.Sidexis.SlidaCore.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Tokens;
using Evvovik.Sidexis.SlidaCore.TokenValidation;
using VelnoLin.Tools.Extensions.Patient;
using Xunit;

namespace Services.Tests
{
    public class SlidaTokenReadingTests
    {
        private static readonly Encoding Ascii = Encoding.ASCII;

        /// <summary>
        /// A token as the exchange file holds it: 2 bytes length (of the whole entry), the type,
        /// then each field followed by a 0 byte, then the line end.
        /// </summary>
        private static byte[] RawToken(string type, params string[] fields)
        {
            var body = new List<byte>();
            body.AddRange(Ascii.GetBytes(type));
            body.Add(0);
            foreach (var field in fields)
            {
                body.AddRange(Ascii.GetBytes(field));
                body.Add(0);
            }
            body.AddRange(Ascii.GetBytes(Environment.NewLine));
            // The 2-byte length counts itself as well. For example, type "I", one field "ab" and a
            // two-byte line end make a 7-byte body, so the prefix is 9.
            body.InsertRange(0, BitConverter.GetBytes((ushort)(body.Count + 2)));
            return body.ToArray();
        }

        [Fact]
        public void I_token_bytes_become_an_I_token_with_its_field_values()
        {
            // Trailing spaces in the fields ("Doe ", "4711 ") must come back trimmed. The fields
            // run from last name to diagnosis, in the order read below.
            var raw = RawToken("I", "Doe ", "John", "19800101", "4711 ", "12", "XI18", "20240503", "101500", "Dr. Who", "pain", "caries");

            var token = Assert.IsType<IToken>(new SlidaBinaryTokenFactory(Ascii, true).ProduceToken(raw));

            Assert.Equal("Doe", token.IdData.LastName);
            Assert.Equal("John", token.IdData.FirstName);
            Assert.Equal("19800101", token.IdData.DateOfBirth);
            Assert.Equal("4711", token.IdData.ExternalCardId);
            Assert.Equal("12", token.ImageNumber);
            Assert.Equal("XI18", token.ImageType);
            Assert.Equal("caries", token.Diagnosis);
            Assert.Equal(IToken.ITokenType, token.TokenType);
        }

        [Fact]
        public void Serialized_token_reads_back_with_the_same_fields()
        {
            var serializer = new SlidaTokenBinarySerializer(Ascii);
            var token = new UToken();
            token.IdData.LastName = "Roe";
            token.IdData.FirstName = "Jane";

            var bytes = serializer.Serialize(token);

            Assert.Equal(UToken.UTokenType, serializer.GetTokenType(bytes));
            var read = serializer.Deserialize<UToken>(bytes);
            Assert.Equal("Roe", read.IdData.LastName);
            Assert.Equal("Jane", read.IdData.FirstName);
            // A read-back token serialises to the same bytes, so the round trip loses nothing.
            Assert.Equal(bytes, serializer.Serialize(read));
        }

        [Fact]
        public void Unknown_type_and_wrong_length_are_unprocessable_not_thrown()
        {
            var tooShort = RawToken("I", "Doe", "John");
            // Bumping the first length byte makes the declared length disagree with the entry's
            // real size.
            tooShort[0]++;
            // Bad entries are collected in UnprocessableTokens in input order instead of stopping
            // the parse. Only the U entry is processable.
            var parser = new BinaryTokenParser(Ascii, true, new List<byte[]> { RawToken("Q", "x"), tooShort, RawToken("U", "Doe", "John") }, "STATION1");

            var processable = parser.Parse();

            Assert.Single(processable);
            Assert.Equal(2, parser.UnprocessableTokens.Count);
            Assert.All(parser.UnprocessableTokens, entry => Assert.IsType<UnknownToken>(entry.Token));
            Assert.Contains("No fitting token deserializer", ((UnknownToken)parser.UnprocessableTokens[0].Token).ParsingError);
            Assert.Contains("specified length", ((UnknownToken)parser.UnprocessableTokens[1].Token).ParsingError);
        }

        [Fact]
        public void Station_tokens_are_kept_only_for_this_station_and_while_current()
        {
            var now = DateTime.Now;
            // S tokens carry the date as dd.MM.yyyy and the time as HH:mm:ss.
            var date = now.ToString("dd.MM.yyyy");
            var time = now.ToString("HH:mm:ss");
            var old = now.AddDays(-2);
            // S token fields: last name, first name, birth date, card id, station, date, time.
            var mine = RawToken("S", "Doe", "John", "19800101", "", "station1", date, time);
            var other = RawToken("S", "Doe", "John", "19800101", "", "OTHER", date, time);
            // This one is for this station but two days old, so it is counted as expired, not as
            // irrelevant.
            var expired = RawToken("S", "Doe", "John", "19800101", "", "STATION1", old.ToString("dd.MM.yyyy"), old.ToString("HH:mm:ss"));
            var parser = new BinaryTokenParser(Ascii, true, new List<byte[]> { mine, other, expired }, "STATION1");

            var processable = parser.Parse();

            var entry = Assert.Single(processable);
            Assert.Equal("station1", ((SToken)entry.Token).StationName);
            Assert.Single(parser.StationIrrelevantTokenEntries);
            Assert.Single(parser.ExpiredTokens);
        }

        [Fact]
        public void Take_type_rules_check_tooth_and_program_numbers()
        {
            // XI18 and XI55 are accepted, and XI19, XP17 and ZZ are refused. A blank type is
            // reported as empty.
            Assert.True(TokenValidations.IsValidTakeType("XI18").IsValid);
            Assert.True(TokenValidations.IsValidTakeType("XI55").IsValid);
            Assert.False(TokenValidations.IsValidTakeType("XI19").IsValid);
            Assert.False(TokenValidations.IsValidTakeType("XP17").IsValid);
            Assert.False(TokenValidations.IsValidTakeType("ZZ").IsValid);
            Assert.Equal("Field 'ImageType' is empty.", TokenValidations.IsValidTakeType(" ").ValidationMessage);
        }

        [Fact]
        public void Token_without_any_name_or_card_id_is_invalid()
        {
            // A token with no name and no card id gives nothing to match a patient on.
            var token = new IToken();

            var result = BinaryTokenValidator.IsValid(token);

            Assert.False(result.IsValid);
        }
    }

    public class SlidaTokenProcessingTests
    {
        [Fact]
        public void I_token_without_diagnosis_displays_its_medium()
        {
            // Only image number "12" is known, so exactly its guid must be displayed.
            var media = new FakeMedia { Known = { ["12"] = Guid.NewGuid() } };
            var workflow = new FakeWorkflow();
            var processor = new ITokenProcessor(new TokenProcessingContext { Media = media, Workflow = workflow, Logger = new FakeLogger() });
            var token = new IToken { ImageNumber = "12" };

            var result = Assert.Single(processor.Process(new[] { token }));

            Assert.True(result.Success);
            Assert.Equal(new[] { media.Known["12"] }, workflow.Displayed);
        }

        [Fact]
        public void I_token_with_diagnosis_stores_one_finding_per_part()
        {
            var media = new FakeMedia();
            var processor = new ITokenProcessor(new TokenProcessingContext { Media = media, Workflow = new FakeWorkflow(), Logger = new FakeLogger() });
            // The diagnosis is split on '|' and empty parts are kept, so "caries||fracture" gives
            // three findings.
            var token = new IToken { ImageNumber = "7", PersonInCharge = "Dr. Who", Diagnosis = "caries||fracture" };

            // The results are enumerated so that the processing runs even if Process yields
            // lazily.
            processor.Process(new[] { token }).ToList();

            Assert.Equal("Dr. Who", media.FindingDoctor);
            Assert.Equal(new[] { "caries", "", "fracture" }, media.Findings);
        }

        [Fact]
        public void Failing_token_gives_a_failed_result_and_the_rest_go_on()
        {
            var logger = new FakeLogger();
            var processor = new ITokenProcessor(new TokenProcessingContext { Media = new FakeMedia(), Workflow = new FakeWorkflow(), Logger = logger });

            // A null token yields a failed result, and the next token is still processed. An
            // unknown medium only logs an error and still succeeds.
            var results = processor.Process(new[] { null, new IToken { ImageNumber = "99" } }).ToList();

            Assert.False(results[0].Success);
            Assert.Contains("token", results[0].Message);
            Assert.True(results[1].Success);
            Assert.Equal(new[] { "Medium 99 does not exist." }, logger.Errors);
        }

        [Fact]
        public void Stored_patient_without_first_name_may_get_one()
        {
            // The stored patient has no first name, and adding one while the other fields stay
            // equal must be allowed.
            var stored = new PatientInfo(null, "Doe", new DateTime(1980, 1, 1), "4711", false);

            Assert.True(stored.CombinationOfChangesIsAllowed(new PatientInfo("John", "Doe", new DateTime(1980, 1, 1), "4711", false), false));
        }

        [Fact]
        public void Failing_order_gives_a_failed_X_token_result()
        {
            // The order service throws, and the processor must turn that into a failed result
            // rather than let it escape.
            var processor = new XTokenProcessor(new TokenProcessingContext { Order = new FailingOrders(), Logger = new FakeLogger() });

            var result = Assert.Single(processor.Process(new[] { new XToken { OrderNumber = "5" } }));

            Assert.False(result.Success);
        }

        private sealed class FailingOrders : ISlidaOrderService
        {
            public IEnumerable<long> GetAlreadyExistingExternalOrders(IEnumerable<long> orderNumbers) => throw new InvalidOperationException();
            public void ShowOrderInHomeScreenIfAlreadyProcessed(long orderNumber) => throw new InvalidOperationException();
            public Guid FindOrCreateOrderByXtoken(Guid patientId, IXToken token) => throw new InvalidOperationException();
            public void ProcessXRayOrder(Guid orderId, IXToken token) => throw new InvalidOperationException();
        }

        private sealed class FakeMedia : ISlidaMediaService
        {
            public readonly Dictionary<string, Guid> Known = new Dictionary<string, Guid>();
            public string FindingDoctor;
            public string[] Findings;

            /// <summary>
            /// An unknown image number gives Guid.Empty.
            /// </summary>
            public Guid TryGetMediaGuid(string imageNumber) => Known.TryGetValue(imageNumber, out var id) ? id : Guid.Empty;
            public List<Guid> GetMediaGuidList(List<string> imageNumbers) => imageNumbers.Where(Known.ContainsKey).Select(n => Known[n]).ToList();
            public bool IsAnyWorkspaceActive() => false;

            public void FindOrCreateDoctorAndPersistFindingForMedia(string doctorName, string[] findings, string imageNumber)
            {
                FindingDoctor = doctorName;
                Findings = findings;
            }
        }

        private sealed class FakeWorkflow : ISlidaWorkflowService
        {
            public readonly List<Guid> Displayed = new List<Guid>();

            public bool IsMediaAlreadyOpenedInAnyMediaWorkspace(Guid mediaId) => false;
            public bool PerformWorkflowStepPatientRegistration(Guid patientId) => true;
            public void PerformWorkflowStepPatientSelection(Guid patientId) { }
            public void PerformWorkflowStepMediaSelection(Guid mediaId) { }
            public void PerformWorkflowStepDisplayMedia(Guid mediaId) { }
            public void PerformWorkflowStepDisplayMediaList(List<Guid> mediaIds) => Displayed.AddRange(mediaIds);
        }

        private sealed class FakeLogger : ISlidaLogger
        {
            public readonly List<string> Errors = new List<string>();

            public void LogInfo(string message) { }
            public void LogWarn(string message) { }
            public void LogError(string message) => Errors.Add(message);
        }
    }
}
