using System.Collections.Generic;
using PrivoTro.DragonFire;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Every test uses its own message name. A name keeps the signature it was first given, across
	/// Messenger, Messenger&lt;T&gt; and Messenger&lt;T, U&gt;, so a shared name could clash
	/// between tests.
	/// </summary>
	public class MessengerTests
	{
		[Fact]
		public void BroadcastReachesEveryListenerWithItsArguments()
		{
			List<string> heard = new List<string>();
			Messenger<int, string>.AddListener("Delivery", (n, s) => heard.Add("a" + n + s));
			Messenger<int, string>.AddListener("Delivery", (n, s) => heard.Add("b" + n + s));

			Messenger<int, string>.Broadcast("Delivery", 7, "x");

			// Listeners are called in the order they were added.
			Assert.Equal(new[] { "a7x", "b7x" }, heard);
		}

		[Fact]
		public void RemovedListenerHearsNothingAndRemovingAnAbsentOneIsHarmless()
		{
			int calls = 0;
			Callback listener = () => calls++;
			Messenger.AddListener("Removal", listener);
			Messenger.RemoveListener("Removal", listener);
			// Removing a listener a second time, or from a name that never had one, must not
			// throw.
			Messenger.RemoveListener("Removal", listener);
			Messenger.RemoveListener("NeverAdded", listener);

			Messenger.Broadcast("Removal");

			Assert.Equal(0, calls);
		}

		[Fact]
		public void UnheardBroadcastIsDroppedButStillReportedToMetaCallbacks()
		{
			List<string> sent = new List<string>();
			Callback<string> meta = name => sent.Add(name);
			// Meta callbacks report every broadcast by name, including one that no listener hears.
			Messenger.OnMessageSentMetaCallbacks += meta;
			try
			{
				Messenger<bool>.Broadcast("Unheard", true);
			}
			finally
			{
				// Removed in finally so a failing broadcast does not leave the callback registered
				// for the later tests.
				Messenger.OnMessageSentMetaCallbacks -= meta;
			}

			Assert.Equal(new[] { "Unheard" }, sent);
		}

		[Fact]
		public void RequiredListenerMissingThrows()
		{
			Assert.Throws<BroadcastException>(() => Messenger.Broadcast("Required", MessengerMode.REQUIRE_LISTENER));
		}

		[Fact]
		public void BroadcastWithAnotherSignatureThrows()
		{
			bool called = false;
			Messenger<int>.AddListener("Mismatch", n => called = true);

			// The listener takes an int, so a string broadcast and a broadcast with no arguments
			// are both refused before any listener runs.
			Assert.Throws<BroadcastException>(() => Messenger<string>.Broadcast("Mismatch", "1"));
			Assert.Throws<BroadcastException>(() => Messenger.Broadcast("Mismatch"));
			Assert.False(called);
		}

		[Fact]
		public void ListenerWithAnotherSignatureIsRefused()
		{
			Messenger<int>.AddListener("OneSignature", n => { });

			// A second listener under the same name must keep that name's signature.
			Assert.Throws<ListenerException>(() => Messenger<float>.AddListener("OneSignature", f => { }));
		}
	}
}
