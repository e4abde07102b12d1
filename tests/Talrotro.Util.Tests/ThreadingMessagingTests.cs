/*
 * Checks the command runners and the host message types. CommandQueue runs commands in order on
 * its own worker thread, while CommandQueueSync runs each one at once on the caller's thread.
 * CommandRepeat retries a failing command under a count and an optional filter, and
 * CancellableCommand waits on two events before it runs. On the messaging side, a Message must
 * survive a JSON or XML round trip with its header intact, and MessageHelper packs a string list
 * as length-prefixed items.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Talrotro.Util.Messaging;
using Talrotro.Util.Threading;
using Xunit;

namespace Talrotro.Util.Tests
{
    // Command queues and retries; host messages, their serializers and MessageHelper.
    public class ThreadingMessagingTests
    {
        /// <summary>
        /// Adapts a lambda to ICommand so each test states what Execute does.
        /// </summary>
        private class Step : ICommand
        {
            private readonly Action action;
            public Step(Action action) { this.action = action; }
            public void Execute() => action();
        }

        [Fact]
        public void CommandQueues_RunInOrderAndSurviveAFailingCommand()
        {
            var ran = new List<int>();
            var done = new ManualResetEvent(false);
            var queue = new CommandQueue();
            // The queue is started before commands go in and stopped in finally, so the worker
            // ends even if the wait times out.
            queue.Start();
            try
            {
                queue.Enqueue(new Step(() => ran.Add(Thread.CurrentThread.ManagedThreadId)));
                // The queue absorbs this exception: the next command still runs and sets the
                // event.
                queue.Enqueue(new Step(() => { throw new InvalidOperationException("boom"); }));
                queue.Enqueue(new Step(() => { ran.Add(2); done.Set(); }));
                // Waits up to five seconds for the last command, so the list is complete before it
                // is read.
                Assert.True(done.WaitOne(5000));
            }
            finally
            {
                queue.Stop();
            }
            // The first command ran on a thread other than the test's.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, ran[0]);
            Assert.Equal(2, ran[1]);

            // CommandQueueSync runs the command inside Enqueue, so its entry is there as soon as
            // the call returns.
            new CommandQueueSync().Enqueue(new Step(() => ran.Add(3)));
            Assert.Equal(3, ran[2]);
        }

        [Fact]
        public void CommandRepeat_RetriesThenThrowsOrSuppresses()
        {
            int tries = 0;
            // Throws TimeoutException on the first two calls and succeeds on the third; tries is
            // reset before each case.
            var flaky = new Step(() => { if (++tries < 3) throw new TimeoutException(); });
            // The count is retries after the first attempt. A count of 2 allows three calls, which
            // is enough here, while 1 allows two calls and then rethrows.
            new CommandRepeat(flaky, 2).Execute();
            Assert.Equal(3, tries);

            tries = 0;
            Assert.Throws<TimeoutException>(() => new CommandRepeat(flaky, 1).Execute());
            Assert.Equal(2, tries);

            tries = 0;
            // false with no retries swallows the failure instead of throwing.
            new CommandRepeat(flaky, 0, false).Execute();
            Assert.Equal(1, tries);

            tries = 0;
            // The predicate decides which exceptions are retried. Returning false for
            // TimeoutException stops after one try and rethrows.
            Assert.Throws<TimeoutException>(() => new CommandRepeat(flaky, 5, ex => !(ex is TimeoutException)).Execute());
            Assert.Equal(1, tries);

            tries = 0;
            // The generic Execute applies the same policy to the function and returns its value.
            // With the failure swallowed, the result is default(int), which is 0.
            Assert.Equal(7, new CommandRepeat(flaky, 2).Execute(() => { if (++tries < 3) throw new TimeoutException(); return 7; }));
            Assert.Equal(0, new CommandRepeat(flaky, 0, false).Execute(() => { throw new TimeoutException(); return 7; }));
        }

        [Fact]
        public void CancellableCommand_RunsAfterTimeoutUnlessCancelled()
        {
            int runs = 0;
            var work = new Step(() => runs++);
            // The second event starts signalled, and the later WaitOne(0) shows the command used
            // up that signal. The work then runs once after the 50 ms timeout passes with no
            // cancel.
            var keepWaiting = new AutoResetEvent(true);
            new CancellableCommand(work, new ManualResetEvent(false), keepWaiting, 50).Execute();
            Assert.Equal(1, runs);
            Assert.False(keepWaiting.WaitOne(0));

            // A cancel event that is already set keeps the work from running, so runs stays at 1.
            new CancellableCommand(work, new ManualResetEvent(true), new AutoResetEvent(false), 5000).Execute();
            Assert.Equal(1, runs);
        }

        [Fact]
        public void Messages_RoundTripThroughJsonAndXml()
        {
            // The value with a quote and angle brackets checks that each serializer escapes text
            // for its own format.
            var request = Message.CreateRequestMessage(new Dictionary<string, string> { { "Message", "status?" }, { "k", "a\"b<c>" } }, true);
            foreach (var serializer in new MessageSerializer<Message>[] { new MessageSerializerJSON<Message>(), new MessageSerializerXML<Message>() })
            {
                // Encode returns bytes, which are read as UTF-8 text before Decode.
                Message copy = serializer.Decode(Encoding.UTF8.GetString(serializer.Encode(request)));
                Assert.Equal(request, copy);
                Assert.Equal(MessageHeader.MessageDomain.Application, copy.Header.domain);
                Assert.Equal(request.Header.packetType, copy.Header.packetType);
                Assert.Equal(request.Header.correlator, copy.Header.correlator);
                Assert.Equal("a\"b<c>", copy["k"]);
            }
            // The JSON form stores the header under the name hdr_.
            Assert.Contains("\"hdr_\"", Encoding.UTF8.GetString(new MessageSerializerJSON<Message>().Encode(request)));

            // A response built from the request's header keeps the Application domain and is typed
            // Response.
            var response = Message.CreateResponseMessage(new Dictionary<string, string> { { "Message", "ok" } }, request.Header);
            Assert.Equal(MessageHeader.MessagePacketType.Response, response.Header.packetType);
            Assert.Equal(MessageHeader.MessageDomain.Application, response.Header.domain);
        }

        [Fact]
        public void MessageHelper_PacksStringListsAndRejectsBrokenInput()
        {
            // Each item is written as its length, then =, then its text, with no separator between
            // items: 2=ab, 0=, 3=x=y. An = inside an item therefore needs no escaping.
            string packed = MessageHelper.SerializeArray(new[] { "ab", "", "x=y" });
            Assert.Equal("2=ab0=3=x=y", packed);
            List<string> items;
            Assert.True(MessageHelper.TryDeserializeArray(packed, out items));
            Assert.Equal(new[] { "ab", "", "x=y" }, items);
            // null packs to text that reads back as an empty list.
            Assert.True(MessageHelper.TryDeserializeArray(MessageHelper.SerializeArray(null), out items));
            Assert.Empty(items);

            // A length past the end, a missing length, no = at all and a non-numeric length all
            // fail. In each case items is left as an empty list rather than null.
            foreach (var broken in new[] { "5=ab", "=ab", "ab", "x=ab" })
            {
                Assert.False(MessageHelper.TryDeserializeArray(broken, out items));
                Assert.Empty(items);
            }
        }
    }
}
