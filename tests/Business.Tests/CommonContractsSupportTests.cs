using System;
using System.Collections.Generic;
using System.Threading;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.RuleEvaluation;
using Xunit;

namespace Business.Tests
{
    public class CommonContractsSupportTests
    {
        /// <summary>
        /// Matches any type assignable to the context type.
        /// </summary>
        private sealed class TypeRule : IRule<Type>
        {
            private readonly Type _context;

            public TypeRule(Type context)
            {
                _context = context;
            }

            public bool IsMatching(Type inputToMatch)
            {
                return _context.IsAssignableFrom(inputToMatch);
            }
        }

        // Report builder rules are tried in registration order; the first match wins.
        [Fact]
        public void RuleEvaluator_Validate_ReturnsFirstMatchingRuleOrNull()
        {
            var exceptionRule = new TypeRule(typeof(Exception));
            var argumentRule = new TypeRule(typeof(ArgumentException));
            // ArgumentNullException matches both rules; listing exceptionRule first makes it the
            // expected winner.
            var evaluator = new RuleEvaluator<TypeRule, Type>(new[] { exceptionRule, argumentRule });

            Assert.Same(exceptionRule, evaluator.Validate(typeof(ArgumentNullException)));
            // string matches no rule, so the result is null.
            Assert.Null(evaluator.Validate(typeof(string)));
        }

        [Fact]
        public void TimeoutRunner_CoalescesABurstOfRequestsIntoOneRun()
        {
            var runs = 0;
            using (var ran = new ManualResetEventSlim())
            using (var runner = new TimeoutRunner(() => { Interlocked.Increment(ref runs); ran.Set(); }, 200))
            {
                // Five requests inside the 200 ms quiet period must collapse into a single run.
                for (var i = 0; i < 5; i++)
                {
                    runner.Run(false);
                }

                Assert.True(ran.Wait(5000));
                // Waiting twice the quiet period gives any second run time to show up before the
                // count is checked.
                Thread.Sleep(400);
                Assert.Equal(1, runs);
            }
        }

        [Fact]
        public void TimeoutRunner_AbsolutePeriodLimitsTheDelayOfContinuousRequests()
        {
            using (var ran = new ManualResetEventSlim())
            using (var runner = new TimeoutRunner(ran.Set, 300, 600))
            {
                var started = DateTime.UtcNow;
                // Requests keep coming faster than the quiet period, so only the limit lets it run.
                while (!ran.IsSet && DateTime.UtcNow - started < TimeSpan.FromSeconds(5))
                {
                    runner.Run(false);
                    Thread.Sleep(50);
                }

                Assert.True(ran.IsSet);
            }
        }

        [Fact]
        public void TimeoutRunner_BeginDisposeCancelsAPendingRun()
        {
            var runs = 0;
            var runner = new TimeoutRunner(() => Interlocked.Increment(ref runs), 100);

            runner.Run(false);
            runner.BeginDispose();
            // A forced request after BeginDispose must not run either.
            runner.Run(true);
            // 400 ms is well past the 100 ms delay, so a pending run would already have happened.
            Thread.Sleep(400);
            runner.EndDispose();

            Assert.Equal(0, runs);
        }

        [Fact]
        public void LockerDefinitions_NamesTheBlockingClientsOfTheRequestedObject()
        {
            var instance = Guid.NewGuid();
            // "stationa" differs from "StationA" only in case, and the message lists StationA
            // once.
            var infos = new List<BlockingLockInfo>
            {
                new BlockingLockInfo(instance, "StationA", LockLevel.Write),
                new BlockingLockInfo(instance, "stationa", LockLevel.Write),
                new BlockingLockInfo(Guid.NewGuid(), "StationB", LockLevel.Read),
            };

            var forInstance = LockerDefinitions.CreateLockFailedMessage(LockerValidationState.WriteLocked, instance, infos);
            var forAll = LockerDefinitions.CreateLockFailedMessage(LockerValidationState.Locked, infos);

            Assert.EndsWith("Locked by: StationA", forInstance);
            Assert.EndsWith("Locked by: StationA, StationB", forAll);
            // With no blocking locks, the message carries no "Locked by" part.
            Assert.DoesNotContain("Locked by", LockerDefinitions.CreateLockFailedMessage(LockerValidationState.Locked, new BlockingLockInfo[0]));
        }
    }
}
