using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SidexisLinkServer.API;
using SidexisLinkServer.API_Mapping;
using Xunit;
using V4Media = Evvovik.Api.AppServices.V4.Types.Media;
using V4Patient = Evvovik.Api.AppServices.V4.Types.Patient;

namespace Services.Tests
{
    // Run one after another: the request handling binds JSON through dynamic, and the proxy test
    // redirects the console.
    [Collection("SidexisLink")]
    public class SidexisLinkRequestValidationTests
    {
        /// <summary>
        /// Each test builds and initialises its own validator, so no test relies on state left by
        /// another.
        /// </summary>
        private static SchemaValidator NewValidator()
        {
            var validator = new SchemaValidator();
            validator.Init();
            return validator;
        }

        [Fact]
        public void Complete_command_is_valid()
        {
            // Get2DImage needs CmdClass, AuthToken, PatientId and MediaId; a valid command leaves
            // the message empty rather than null.
            var command = JObject.Parse("{ \"CmdClass\": \"Get2DImage\", \"AuthToken\": \"client|x|code\", \"PatientId\": \"p\", \"MediaId\": \"m\" }");

            Assert.True(NewValidator().IsValidCommand(command, out var message));
            Assert.Equal(string.Empty, message);
        }

        [Fact]
        public void Command_without_a_required_field_is_rejected_with_its_class()
        {
            // This is the same command without MediaId. The message names the command class so the
            // caller can tell which schema failed.
            var command = JObject.Parse("{ \"CmdClass\": \"Get2DImage\", \"AuthToken\": \"client|x|code\", \"PatientId\": \"p\" }");

            Assert.False(NewValidator().IsValidCommand(command, out var message));
            Assert.StartsWith("Invalid command syntax for Get2DImage: ", message);
        }

        [Fact]
        public void Unknown_command_class_is_rejected()
        {
            // A class with no schema is refused before any field check, and the message starts
            // with the class name.
            var command = JObject.Parse("{ \"CmdClass\": \"DeleteAll\", \"AuthToken\": \"a|b|c\" }");

            Assert.False(NewValidator().IsValidCommand(command, out var message));
            Assert.StartsWith("Unknown command: DeleteAll", message);
        }
    }

    // Run one after another: the request handling binds JSON through dynamic, and the proxy test
    // redirects the console.
    [Collection("SidexisLink")]
    public class SidexisLinkResponseTests
    {
        [Fact]
        public void Status_result_carries_the_numeric_http_code()
        {
            // The status code is written as a number, so PreconditionFailed arrives as 412 and not
            // as its enum name.
            var result = JObject.Parse(ApiHelpers.CreateStatusResult(HttpStatusCode.PreconditionFailed, "Invalid configuration."));

            Assert.Equal(412, (int)result["Status"]["Code"]);
            Assert.Equal("Invalid configuration.", (string)result["Status"]["Message"]);
        }

        [Fact]
        public void Hashed_media_id_gives_its_guid_and_malformed_ids_give_empty()
        {
            // A hashed media id is "<guid>_<hash>", and only the part before the underscore is
            // parsed.
            var id = Guid.NewGuid();

            Assert.Equal(id, ApiHelpers.ConvertFromHashedId(id.ToString("D") + "_abc123"));
            // An id with more than one underscore gives Guid.Empty instead of throwing.
            Assert.Equal(Guid.Empty, ApiHelpers.ConvertFromHashedId("a_b_c"));
            // With exactly one underscore the prefix is parsed as a guid, so a bad prefix throws
            // FormatException.
            Assert.Throws<FormatException>(() => ApiHelpers.ConvertFromHashedId("nope_abc"));
        }

        [Fact]
        public void Logged_request_masks_patient_fields_when_a_name_is_given()
        {
            // Both the name and the card id must be masked when a last name is present.
            dynamic request = JsonConvert.DeserializeObject("{ \"CmdClass\": \"GetPatientList\", \"LastName\": \"Doe\", \"CardId\": \"4711\" }");

            string logged = ApiHelpers.AnonymizerRequest(request);

            Assert.DoesNotContain("Doe", logged);
            Assert.DoesNotContain("4711", logged);
        }

        [Fact]
        public void Logged_request_masks_patient_fields_without_a_name()
        {
            // The card and insurance numbers are masked even when no name is given.
            dynamic request = JsonConvert.DeserializeObject("{ \"CmdClass\": \"GetPatientList\", \"CardId\": \"4711\", \"InsuranceNumber\": \"X123\" }");

            string logged = ApiHelpers.AnonymizerRequest(request);

            Assert.DoesNotContain("4711", logged);
            Assert.DoesNotContain("X123", logged);
        }

        [Fact]
        public void Image_status_codes_map_to_bad_request_ok_or_not_found()
        {
            // Only OK passes through. An unsupported media type becomes BadRequest, and Forbidden
            // is reported as NotFound.
            Assert.Equal(HttpStatusCode.BadRequest, SidexisApiV4Mapper.MapGetImageResponse(HttpStatusCode.UnsupportedMediaType));
            Assert.Equal(HttpStatusCode.OK, SidexisApiV4Mapper.MapGetImageResponse(HttpStatusCode.OK));
            Assert.Equal(HttpStatusCode.NotFound, SidexisApiV4Mapper.MapGetImageResponse(HttpStatusCode.Forbidden));
        }

        [Fact]
        public void Patient_list_is_mapped_with_guid_ids_and_optional_doctor()
        {
            var id = Guid.NewGuid();
            // The second patient has an empty id and no doctor; its mapped doctor must stay null,
            // not become an empty object.
            var list = new V4Patient.PatientList
            {
                OverallCount = 40,
                Patients = new[]
                {
                    new V4Patient.PatientInfo { Id = id, LastName = "Doe", Sex = V4Patient.PatientSex.Female, AttendingDoctor = new V4Patient.DoctorInfo { LastName = "Who" } },
                    new V4Patient.PatientInfo { Id = Guid.Empty, LastName = "Roe" }
                }
            };

            var response = SidexisApiV4Mapper.MapPatientListResponse(list);

            Assert.Equal(40, response.OverallCount);
            Assert.Equal(id.ToString("D"), response.Patients[0].Id);
            Assert.Equal("Female", response.Patients[0].Sex);
            Assert.Equal("Who", response.Patients[0].AttendingDoctor.LastName);
            Assert.Null(response.Patients[1].AttendingDoctor);
        }

        /// <summary>
        /// The media and its finding share the same regions. ContainerHash "h" becomes the suffix
        /// of the mapped id.
        /// </summary>
        private static V4Media.MediaInfo Media(string logicalName, DateTime created, params string[] regions)
        {
            return new V4Media.MediaInfo
            {
                Id = Guid.NewGuid(),
                ContainerHash = "h",
                Name = logicalName,
                CreationTimeStamp = created,
                Descriptor = new V4Media.DescriptorInfo { LogicalName = logicalName, ClassicTakeType = "T" },
                AnatomicRegions = regions,
                Findings = new[] { new V4Media.FindingInfo { Title = "caries", AnatomicRegions = regions } },
                PreviewImageUrl = "http://server/preview"
            };
        }

        [Fact]
        public void Media_list_keeps_known_kinds_masks_their_names_and_pages_after_counting()
        {
            var day = new DateTime(2024, 5, 3, 10, 0, 0);
            // Document.Pdf is not a kept kind, so only three of the four count. The intraoral
            // image is one day later than the rest.
            var media = new List<V4Media.MediaInfo>
            {
                Media("XRay2D.Extraoral.Panorama.Adult", day, "11"),
                Media("Document.Pdf", day, "11"),
                Media("XRay3D.MainVolume", day, "21"),
                Media("XRay2D.Intraoral", day.AddDays(1), "11")
            };

            // A creation date of DateTime.MinValue keeps every date. Previews are mapped only
            // because IncludePreviewImages is set.
            var all = SidexisApiV4Mapper.MapMediaListResponse(media, new FilterDefinition { CreationDateTime = DateTime.MinValue, IncludePreviewImages = true });
            Assert.Equal(3, all.OverallCount);
            // Logical names are shortened: "XRay2D.Extraoral.Panorama.Adult" becomes
            // "XRay2D.Extraoral.Panorama" and "XRay3D.MainVolume" becomes "XRay3D.Volume".
            Assert.Equal("XRay2D.Extraoral.Panorama", all.MediaInfos[0].Descriptor.LogicalName);
            Assert.Equal("XRay3D.Volume", all.MediaInfos[1].Descriptor.LogicalName);
            Assert.Equal(media[0].Id.ToString("D") + "_h", all.MediaInfos[0].Id);
            Assert.Equal("http://server/preview", all.MediaInfos[0].PreviewUri);

            // Only the panorama matches. The volume is on region 21, and the intraoral image falls
            // on the next day. Previews are left out by default.
            var sameDayTooth11 = SidexisApiV4Mapper.MapMediaListResponse(media, new FilterDefinition { CreationDateTime = day.Date, AnatomicRegions = "11|12" });
            Assert.Equal(1, sameDayTooth11.OverallCount);
            Assert.Null(sameDayTooth11.MediaInfos[0].PreviewUri);

            // With page size 2, index 1 holds only the third item. OverallCount is taken before
            // paging, so it stays 3.
            var secondPage = SidexisApiV4Mapper.MapMediaListResponse(media, new FilterDefinition { CreationDateTime = DateTime.MinValue, PageSize = 2, PageIndex = 1 });
            Assert.Equal(3, secondPage.OverallCount);
            Assert.Single(secondPage.MediaInfos);

            // A page past the end gives an empty list rather than an error.
            var beyond = SidexisApiV4Mapper.MapMediaListResponse(media, new FilterDefinition { CreationDateTime = DateTime.MinValue, PageSize = 2, PageIndex = 2 });
            Assert.Empty(beyond.MediaInfos);
        }
    }

    // Run one after another: the request handling binds JSON through dynamic, and the proxy test
    // redirects the console.
    [Collection("SidexisLink")]
    public class SidexisLinkProxyTests
    {
        [Fact]
        public void Call_without_command_file_answers_bad_request()
        {
            // Main writes its result to the console. The output is captured and restored in
            // finally, so a throwing Main cannot leave later tests writing into this buffer.
            var output = new StringWriter();
            var original = Console.Out;
            Console.SetOut(output);
            try
            {
                // No arguments means no command file, which must be answered as 400 rather than an
                // exception.
                SidexisLink.Program.Main(new string[0]);
            }
            finally
            {
                Console.SetOut(original);
            }

            var result = JObject.Parse(output.ToString());
            Assert.Equal(400, (int)result["Status"]["Code"]);
            Assert.Contains("JSON command file is missing", (string)result["Status"]["Message"]);
        }
    }
}
