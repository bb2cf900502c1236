using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Services.Core;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// Drives the wizard engine with three pages, one transition check on leaving the Name page,
    /// and an action step job that the unattended run executes.
    /// </summary>
    public class ProvisioningJobEngineTests
    {
        private sealed class PageStateData : IStateData
        {
            public string Value { get; set; }
        }

        /// <summary>
        /// Only holds the state data that a page's entry action sets, so the leave action and the
        /// tests can read it back.
        /// </summary>
        private sealed class PageViewModel : IWizardStepViewModel
        {
            private IStateData _stateData;

            public IStateData GetStateData() => _stateData;

            public void SetStateData(IStateData stateData) => _stateData = stateData;
        }

        private sealed class Model
        {
            /// <summary>
            /// Starts as "initial", so a request built before the Name page is left would show up
            /// as "create:initial" instead of the entered name.
            /// </summary>
            public string Name { get; set; } = "initial";

            public List<string> Executed { get; } = new List<string>();

            public string GetCreateRequest() => "create:" + Name;
        }

        private sealed class CheckRequest : TransitionRequest
        {
            public CheckRequest(IStateData stateData, WizardStepDescriptor wizardStep) : base(stateData, wizardStep)
            {
            }
        }

        /// <summary>Rejects an empty name; sends the wizard back to "Welcome" when the name is "redirect".</summary>
        private sealed class NameCheckStep : TransitionStep<CheckRequest>
        {
            protected override IResponse<TransitionResponseData> Execute(CheckRequest request)
            {
                // The Name page's state data is always a PageStateData here, so the cast holds.
                var name = ((PageStateData)request.StateData).Value;
                // Answering with a request for another step is how the check redirects; LeaveName
                // compares the answered step with its target.
                var answered = name == "redirect" ? new CheckRequest(request.StateData, new WizardStepDescriptor("Welcome")) : request;
                // A null or empty name fails the check, but the answer still carries the request.
                var response = new Response<TransitionResponseData> { Succeeded = !string.IsNullOrEmpty(name), Result = new TransitionResponseData(answered) };
                if (!response.Succeeded)
                {
                    // The failing-check test expects -101 back as the component code.
                    response.ErrorDescriptor = new ErrorDescriptor(-101, 1);
                }

                return response;
            }
        }

        private sealed class RecordingStep : ActionStep<string>
        {
            private readonly Model _model;

            public RecordingStep(Model model) => _model = model;

            protected override IResponse Execute(string request)
            {
                // A request ending in "fail" throws instead of returning a failed response, so the
                // tests exercise the engine's exception path. The hints are searched for "step
                // broke".
                if (request.EndsWith("fail"))
                {
                    throw new InvalidOperationException("step broke");
                }

                // Only requests that did not throw are recorded, so an empty list shows that no
                // step ran to the end.
                _model.Executed.Add(request);
                return new Response { Succeeded = true };
            }
        }

        /// <summary>
        /// Records the notifications in order, so tests can check the sequence of page entries and
        /// check runs.
        /// </summary>
        private sealed class InfoProvider : IWizardLocalizedInfoProvider
        {
            public List<string> Events { get; } = new List<string>();

            public void NotifyWhenTransitionStepStarting(JobStepDescriptor stepDescriptor, IWizardStepViewModel wizardStepViewModel) => Events.Add("start:" + stepDescriptor.Key);

            public void NotifyWhenTransitionStepDone(JobStepDescriptor stepDescriptor, IWizardStepViewModel wizardStepViewModel, IResponse<TransitionResponseData> response) => Events.Add("done:" + stepDescriptor.Key + ":" + response.Succeeded);

            public void NotifyWhenWizardStepEntered(WizardStepDescriptor sourceStepDescriptor, IWizardStepViewModel wizardStepViewModel, IResponse response) => Events.Add("entered-from:" + sourceStepDescriptor.Key);
        }

        /// <summary>
        /// Wraps each registered transition step for async execution with the given request source
        /// and notifications.
        /// </summary>
        private sealed class Provider : ITransitionStepProvider
        {
            private readonly TransitionStepRegistrar _registrar;

            public Provider(TransitionStepRegistrar registrar) => _registrar = registrar;

            public AsyncTransitionStep ProvideTransitionStep(string key, Func<ITransitionRequest> acquireRequest, Action<JobStepDescriptor> notifyWhenStarting, Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone)
                => AsyncTransitionStepFactory.CreateAsyncTransitionStep(_registrar.Get(key), acquireRequest, notifyWhenStarting, notifyWhenDone);

            public JobStepUIDescriptor ProvideTransitionStepUiDescriptorFor(JobStepDescriptor descriptor) => _registrar.Get(descriptor.Key).GetUiDescriptor();
        }

        private static readonly WizardStepDescriptor Welcome = new WizardStepDescriptor("Welcome");
        private static readonly WizardStepDescriptor Name = new WizardStepDescriptor("Name");
        private static readonly WizardStepDescriptor Summary = new WizardStepDescriptor("Summary");

        /// <summary>
        /// Entry action shared by every page. It never fails, and it reports the page the wizard
        /// came from.
        /// </summary>
        private static Task<Response> Show(WizardStepExecutionContext<Model> ctx, Func<IStateData> acquire, WizardStepDescriptor source)
        {
            // The state data is rebuilt from the model on every entry, so Summary sees the name
            // stored when Name was left.
            ctx.CurrentlyActiveWizardStepViewModel.SetStateData(acquire());
            var response = new Response { Succeeded = true };
            ctx.WizardLocalizedInfoProvider.NotifyWhenWizardStepEntered(source, ctx.CurrentlyActiveWizardStepViewModel, response);
            return Task.FromResult(response);
        }

        /// <summary>Leaves the name page through the check; a check answer naming another page redirects there.</summary>
        private static async Task<StepRedirectionInfo> LeaveName(WizardStepExecutionContext<Model> ctx, WizardStepDescriptor target)
        {
            var stateData = ctx.CurrentlyActiveWizardStepViewModel.GetStateData().CastTo<PageStateData>();
            var response = await AsyncJobManager.ExecuteTransitionStepAsync(ctx.TransitionStepProvider.ProvideTransitionStep(
                "NameCheck",
                () => new CheckRequest(stateData, target),
                jsd => ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepStarting(jsd, ctx.CurrentlyActiveWizardStepViewModel),
                (jsd, rsp) => ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepDone(jsd, ctx.CurrentlyActiveWizardStepViewModel, rsp)));
            // A failed check keeps the wizard on this page (redirect false) and passes the check's
            // error descriptor on.
            if (!response.Succeeded)
            {
                return new StepRedirectionInfo(false, new Response { Succeeded = false, ErrorDescriptor = response.ErrorDescriptor });
            }

            // The name reaches the model only after the check passed, so a failed check leaves the
            // model untouched.
            ctx.WizardStateData.Name = stateData.Value;
            var answeredStep = response.GetResult().Request.WizardStep;
            // When the check answered with another step, the wizard continues there instead of at
            // the target, and the response of that move is passed on.
            if (!answeredStep.Equals(target))
            {
                return new StepRedirectionInfo(true, await ctx.WizardStepController.ContinueExecutionWithStep(answeredStep.Key));
            }

            return new StepRedirectionInfo(false, new Response { Succeeded = true });
        }

        /// <summary>
        /// Builds a wizard whose Name page holds enteredName and whose job runs the action steps of
        /// jobKeys in order. Terminate's exit codes are collected in the returned list.
        /// </summary>
        private static (WizardEngine<Model> Engine, Model Model, InfoProvider Info, PageViewModel NamePage, List<ProcessExitCode> Exits) CreateWizard(string enteredName, string[] jobKeys)
        {
            var model = new Model();
            var info = new InfoProvider();
            var namePage = new PageViewModel();
            var exits = new List<ProcessExitCode>();

            // The request source is the method group GetCreateRequest and not its result, so the
            // request is built when the step runs and sees the name stored by then. "Fail" always
            // yields "fail", so its step throws.
            var actionRegistrar = new ActionStepRegistrar<ActionStepExecutionContext<Model>>()
                .Register("Create", "Create", new JobStepMessages(), c => new RecordingStep(c.ActionStepStateData), c => c.ActionStepStateData.GetCreateRequest)
                .Register("Fail", "Fail", new JobStepMessages(), c => new RecordingStep(c.ActionStepStateData), c => () => "fail");
            var transitionRegistrar = new TransitionStepRegistrar().Register("NameCheck", "Name check", new JobStepMessages(), () => new NameCheckStep());

            var engine = new WizardEngine<Model>(
                null,
                model,
                new Provider(transitionRegistrar),
                info,
                ctx =>
                {
                    // A new factory on every call, with a context made from the engine's current
                    // logger and state.
                    var factory = new AsyncActionStepFactory<ActionStepExecutionContext<Model>>(new ActionStepExecutionContext<Model>(ctx.Logger, ctx.WizardStateData));
                    return jobKeys.Select(k => factory.CreateAsyncActionStep(actionRegistrar.Get(k)));
                },
                exits.Add);

            // Registration order is the page order: Welcome, Name, Summary. Only Name has a leave
            // action.
            engine
                .RegisterStep(Welcome, new PageViewModel(), m => new PageStateData(), Show)
                .RegisterStep(Name, namePage, m => new PageStateData { Value = enteredName }, Show, LeaveName)
                .RegisterStep(Summary, new PageViewModel(), m => new PageStateData { Value = m.Name }, Show);
            return (engine, model, info, namePage, exits);
        }

        [Fact]
        public async Task Unattended_wizard_walks_all_pages_through_the_check_and_runs_the_job_with_requests_from_the_final_state()
        {
            var (engine, model, info, _, exits) = CreateWizard("server01", new[] { "Create" });

            var response = await engine.ExecuteUnattended();
            // The exit code must arrive exactly once through the callback given to the engine.
            engine.Terminate(response.Succeeded ? ProcessExitCode.Ok : ProcessExitCode.GeneralError);

            Assert.True(response.Succeeded);
            Assert.Equal(new[] { "create:server01" }, model.Executed);
            // Welcome is entered from the initial state and Name from Welcome. The check wraps the
            // leaving of Name, and Summary is entered from Name.
            Assert.Equal(new[] { "entered-from:<Initial>", "entered-from:Welcome", "start:NameCheck", "done:NameCheck:True", "entered-from:Name" }, info.Events);
            Assert.Equal(ProcessExitCode.Ok, Assert.Single(exits));
        }

        [Fact]
        public async Task Failing_check_keeps_the_wizard_on_the_page_and_passes_the_error_on()
        {
            var (engine, model, _, _, _) = CreateWizard("", new[] { "Create" });

            var response = await engine.ExecuteUnattended();

            Assert.False(response.Succeeded);
            // The error descriptor NameCheckStep set for the empty name.
            Assert.Equal(-101, response.ErrorDescriptor.ComponentCode);
            // The failed check leaves the wizard on Name.
            Assert.Equal("Name", engine.CurrentStep.Key);
            // The job never ran because the wizard did not get past Name.
            Assert.Empty(model.Executed);
        }

        [Fact]
        public async Task Check_answer_naming_another_page_redirects_the_wizard_there()
        {
            var (engine, _, info, _, _) = CreateWizard("redirect", new string[0]);
            // Manual mode starts on Welcome. The first move reaches Name, and the next one leaves
            // Name through the check.
            await engine.ExecuteManual();
            await engine.MoveNextAsync();

            // The entered name "redirect" makes the check answer with Welcome instead of Summary.
            var response = await engine.MoveNextAsync();

            Assert.True(response.Succeeded);
            Assert.Equal("Welcome", engine.CurrentStep.Key);
            // Welcome was entered from Name, not from the initial state.
            Assert.Equal("entered-from:Name", info.Events.Last());
        }

        [Fact]
        public async Task Transition_to_an_unknown_step_fails_and_leaves_the_wizard_where_it_is()
        {
            var (engine, _, _, _, _) = CreateWizard("x", new string[0]);
            await engine.ExecuteManual();

            var response = await engine.ContinueExecutionWithStep("NoSuchStep");

            Assert.False(response.Succeeded);
            Assert.Equal("Welcome", engine.CurrentStep.Key);
        }

        [Fact]
        public async Task Failing_job_step_stops_the_job_and_the_later_steps_do_not_run()
        {
            // "Fail" runs first and throws, so "Create" never records anything.
            var (engine, model, _, _, _) = CreateWizard("server01", new[] { "Fail", "Create" });

            var response = await engine.ExecuteUnattended();

            Assert.False(response.Succeeded);
            // The exception message ends up in the response hints instead of propagating out of
            // the run.
            Assert.Contains(response.Hints, h => h.Message.Contains("step broke"));
            Assert.Empty(model.Executed);
        }

        [Fact]
        public void Registrar_rejects_a_second_registration_of_a_key_and_lookups_of_unknown_keys()
        {
            var registrar = new ActionStepRegistrar<ActionStepExecutionContext<Model>>()
                .Register("Create", "Create", new JobStepMessages(), c => new RecordingStep(c.ActionStepStateData), c => c.ActionStepStateData.GetCreateRequest);

            // A second registration of the same key throws even with a different title.
            Assert.Throws<InvalidOperationException>(() => registrar.Register("Create", "Again", new JobStepMessages(), c => new RecordingStep(c.ActionStepStateData), c => c.ActionStepStateData.GetCreateRequest));
            Assert.Throws<KeyNotFoundException>(() => registrar.Get("Unknown"));
        }

        [Fact]
        public void Transition_response_data_of_another_type_is_rejected()
        {
            IResponse<TransitionResponseData> response = new Response<TransitionResponseData> { Succeeded = true, Result = new TransitionResponseData() };

            // The response holds a plain TransitionResponseData, so asking for a derived type
            // throws instead of returning null.
            Assert.Throws<InvalidCastException>(() => response.GetTransitionResponseData<DerivedResponseData>());
        }

        private sealed class DerivedResponseData : TransitionResponseData
        {
        }
    }
}
