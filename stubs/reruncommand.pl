% reruncommand.pl: PROLEG の再実行コマンド（reruncommand）の代わり（スタンドイン）です。
% PROLEG は入手できないため推論はせず、作業フォルダの prolegmodified.pl の node(トークン, 項) を
% そのまま prolegresult.trc にトレースの形（node([...],項). の行）で書き出し、終了コード 0 で終わります。
% `swipl -l reruncommand.pl` で読み込まれると、その場で実行して終わります（対話のトップレベルには入らない）。

:- initialization(main).

main :-
    (   catch(rerun('prolegmodified.pl', 'prolegresult.trc'), E, (print_message(error, E), fail))
    ->  halt(0)
    ;   halt(1)
    ).

% ヘッダーの :- 指令は op/3（後の項を読むのに要る）だけを実行して読み飛ばし、node/2 の事実だけを順に書き出す
rerun(In, Out) :-
    setup_call_cleanup(open(In, read, I, [encoding(utf8)]), read_nodes(I, Nodes), close(I)),
    setup_call_cleanup(open(Out, write, O, [encoding(utf8)]), forall(member(N, Nodes), write_node(O, N)), close(O)).

read_nodes(I, Nodes) :-
    read_term(I, T, [variable_names(Vs)]),
    (   T == end_of_file
    ->  Nodes = []
    ;   T = node(_, _)
    ->  maplist([Name=V]>>(V = '$VAR'(Name)), Vs),
        Nodes = [T|Rest],
        read_nodes(I, Rest)
    ;   ( T = (:- op(P, Type, Name)) -> op(P, Type, Name) ; true ),
        read_nodes(I, Nodes)
    ).

% 項はプログラムが読む形のまま（引用符付き、変数名もそのまま）で書く
write_node(O, node(Tokens, Term)) :-
    Opts = [quoted(true), numbervars(true), priority(999)],
    format(O, "node(~W,~W).~n", [Tokens, Opts, Term, Opts]).
